/*
 * Declares AdminDTO, a class with no members, so its instances carry no data.
 */
namespace PrineFen.DTO
{
    public class AdminDTO
    {
    }
}
