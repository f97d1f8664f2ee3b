/*
 * Writes one error record into the SUPORTE.LOGERRO table through a synchronous ADO.NET insert,
 * using the connection string from Connection().CnEvrolinCloud(false).
 */
using System;
using System.Data.SqlClient;
using BelveTix.DTO;
using DalveZo;


namespace BelveTix.ViewModel
{
    public class LogErroViewModel
    {
        public void SalvarLogErro(LogErroDTO Dados)
        {
            // Any failure, from opening the connection through the insert, is caught and ignored,
            // so this method never throws to its caller.
            try
            {
                using (SqlConnection cn = new SqlConnection(new Connection().CnEvrolinCloud(false)))
                {
                    cn.Open();
                    // The insert lists no columns, so the table's column order must match these
                    // five parameters in this order.
                    using (SqlCommand cmd = new SqlCommand("INSERT INTO SUPORTE.LOGERRO VALUES(@CodUsuario, @Data, @CRUD, @TelaSistema, @Exception)", cn))
                    {
                        // Null fields are sent as DBNull so that the insert writes SQL NULL
                        // instead of failing for a missing parameter value.
                        cmd.Parameters.AddWithValue("@CodUsuario", (object)Dados.CodUsuarioLogErro ?? DBNull.Value);
                        cmd.Parameters.AddWithValue("@Data", (object)Dados.DataLogErro ?? DBNull.Value);
                        cmd.Parameters.AddWithValue("@CRUD", (object)Dados.CRUDLogErro ?? DBNull.Value);
                        cmd.Parameters.AddWithValue("@TelaSistema", (object)Dados.TelaSistemaLogErro ?? DBNull.Value);
                        cmd.Parameters.AddWithValue("@Exception", (object)Dados.ExceptionLogErro ?? DBNull.Value);
                        cmd.ExecuteNonQuery();
                    }

                    cn.Close();
                }
            }
            catch (Exception)
            {
                //SEM ACAO
            }
        }
    }
}
