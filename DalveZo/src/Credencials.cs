/*
 * Looks up one TIPOINTEGRACAO row by CODIGO and returns its columns joined with '#'. The public
 * class forwards to CredencialsInternal, which opens a connection from the caller's string on each
 * call.
 */
using System;
using System.Data.SqlClient;

namespace DalveZo
{

    public class Credencials
    {

        public string ObterCredenciais(string Conn, string CodigoIntegracao)
        {

            try
            {

                return new CredencialsInternal().ObterCredenciais(Conn, CodigoIntegracao);

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

    }

    internal class CredencialsInternal
    {

        /// <summary>
        /// Returns an empty string when no row matches. The result starts with '#' and NOME is
        /// written twice, so after Split('#') the positions are: 0 empty, 1 USUARIO, 2 SENHA, 3
        /// TOKEN, 4 PASTAPM, 5 PASTASISTEMA, 6 and 7 NOME, 8 CLIENTID, 9 CLIENTSECRET. Callers rely
        /// on these positions.
        /// </summary>
        internal string ObterCredenciais(string Conn, string CodigoIntegracao)
        {

            try
            {

                string IDIntegracao = string.Empty;

                using (SqlConnection Sql = new SqlConnection(Conn))
                {

                    Sql.Open();

                    SqlCommand SqlCmd = new SqlCommand("SELECT USUARIO,SENHA,TOKEN,PASTAPM,PASTASISTEMA,NOME,CLIENTID,CLIENTSECRET FROM TIPOINTEGRACAO WHERE CODIGO=@CODIGO", Sql)
                    {
                        CommandTimeout = 360000,
                        CommandType = System.Data.CommandType.Text
                    };
                    // The code is sent as a parameter, not spliced into the SQL, and AddWithValue
                    // takes the parameter type from the string value.
                    SqlCmd.Parameters.AddWithValue("@CODIGO", CodigoIntegracao);

                    SqlDataReader SqlRead = SqlCmd.ExecuteReader();

                    if (SqlRead.HasRows)
                    {
                        // If several rows share the code, each one overwrites IDIntegracao, so the
                        // last row read wins.
                        while (SqlRead.Read())
                        {

                            IDIntegracao = "#" + SqlRead["USUARIO"].ToString() + "#" + SqlRead["SENHA"].ToString() + "#" + SqlRead["TOKEN"].ToString() + "#" + SqlRead["PASTAPM"].ToString() + "#" + SqlRead["PASTASISTEMA"].ToString() + "#" + SqlRead["NOME"].ToString() + "#" + SqlRead["NOME"].ToString()+ "#" + SqlRead["CLIENTID"].ToString() + "#" + SqlRead["CLIENTSECRET"].ToString();

                        }
                    }

                    SqlRead.Close();
                    Sql.Close();

                }

                return IDIntegracao;

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

    }

}
