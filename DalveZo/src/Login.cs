/*
 * Checks users and fetches their data in two places: the local database described by a config
 * file, matched by PIN, and the PmCloud cloud database, matched by organisation, login and
 * password. Every public method forwards to LoginInternal. LoginInternal builds its connection
 * string through Connection.MontarConexao or Connection.CnEvrolinCloud and opens a new connection
 * per call. The boolean methods only test whether an active row exists. The DadosUsuario methods
 * return the last matching row as a '#'-prefixed string without filtering on the active flag, so a
 * caller that needs both makes two separate queries.
 */
using System;
using System.Data.SqlClient;

namespace DalveZo
{

    public class Login
    {

        public bool Login_Local(string ArquivoConfig, string PIN, bool MARS)
        {

            try
            {

                return new LoginInternal().Login_Local_Internal(ArquivoConfig, PIN, MARS);

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Returns "#ID#NOME#ATIVO" for the employee with this PIN, or an empty string when none
        /// matches.
        /// </summary>
        public string Login_Local_DadosUsuario(string ArquivoConfig, string PIN, bool MARS)
        {

            try
            {

                return new LoginInternal().Login_Local_DadosUsuario_Internal(ArquivoConfig, PIN, MARS);

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        public bool Login_Cloud(string Usuario, string Senha, string Codigo, bool MARS)
        {

            try
            {

                return new LoginInternal().Login_Cloud_Internal(Usuario, Senha, Codigo, MARS);

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        public string Login_Cloud_DadosUsuario(string Usuario, string Senha, string Codigo, bool MARS)
        {

            try
            {

                return new LoginInternal().Login_Cloud_DadosUsuario_Internal(Usuario, Senha, Codigo, MARS);

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

    }

    internal class LoginInternal
    {

        /// <summary>
        /// True when at least one FUNCIONARIOS row has this PIN and ATIVO=1, false when none does.
        /// </summary>
        internal bool Login_Local_Internal(string ArquivoConfig, string PIN, bool MARS)
        {

            try
            {

                bool Result = false;

                // The connection string comes from parsing ArquivoConfig, so config errors surface
                // here. Only the mode-2 SQL Server string suits SqlConnection; the mode-1
                // Provider= string does not.
                using (SqlConnection Sql = new SqlConnection(new Connection().MontarConexao(ArquivoConfig, MARS)))
                {

                    Sql.Open();

                    SqlCommand SqlCmd = new SqlCommand("SELECT ID FROM FUNCIONARIOS WHERE PIN=@PIN AND ATIVO=1", Sql)
                    {
                        CommandTimeout = 360000,
                        CommandType = System.Data.CommandType.Text
                    };
                    // A null PIN is replaced by an empty string so the parameter always carries a
                    // value; a parameter with a null value is not sent to the server.
                    SqlCmd.Parameters.AddWithValue("@PIN", PIN ?? string.Empty);

                    SqlDataReader SqlRead = SqlCmd.ExecuteReader();

                    // HasRows is enough, so no row is read, and duplicate PINs still give true.
                    if (SqlRead.HasRows)
                    {
                        Result = true;
                    }

                    SqlRead.Close();
                    Sql.Close();

                }

                return Result;

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Unlike the other methods, this one has no try/catch, but exceptions reach the caller the
        /// same way. ATIVO is not filtered, so inactive employees are returned too, and the caller
        /// can check the third field.
        /// </summary>
        internal string Login_Local_DadosUsuario_Internal(string ArquivoConfig, string PIN, bool MARS)
        {

            string Result = string.Empty;

            using (SqlConnection Sql = new SqlConnection(new Connection().MontarConexao(ArquivoConfig, MARS)))
            {

                Sql.Open();

                SqlCommand SqlCmd = new SqlCommand("SELECT ID,NOME,ATIVO FROM FUNCIONARIOS WHERE PIN=@PIN", Sql)
                {
                    CommandTimeout = 360000,
                    CommandType = System.Data.CommandType.Text
                };
                SqlCmd.Parameters.AddWithValue("@PIN", PIN ?? string.Empty);

                SqlDataReader SqlRead = SqlCmd.ExecuteReader();

                if (SqlRead.HasRows)
                {
                    while (SqlRead.Read())
                    {

                        // When several employees share a PIN, each row overwrites Result and the
                        // last one read is returned.
                        Result = "#" + SqlRead["ID"].ToString() + "#" + SqlRead["NOME"].ToString() + "#" + SqlRead["ATIVO"].ToString();

                    }
                }

                SqlRead.Close();
                Sql.Close();

            }

            return Result;

        }

        /// <summary>
        /// All three values must match a USUARIO row with ATIVOUSUARIO=1. The password is compared
        /// by plain equality against SENHAUSUARIO, so the caller must pass it in exactly the form
        /// the column stores.
        /// </summary>
        internal bool Login_Cloud_Internal(string Usuario, string Senha, string Codigo, bool MARS)
        {

            try
            {

                bool Result = false;

                using (SqlConnection Sql = new SqlConnection(new Connection().CnEvrolinCloud(MARS)))
                {

                    Sql.Open();

                    SqlCommand SqlCmd = new SqlCommand("SELECT CODUSUARIO FROM USUARIO WHERE CODORGANIZACAO=@CODORGANIZACAO AND LOGINUSUARIO=@LOGINUSUARIO AND SENHAUSUARIO=@SENHAUSUARIO AND ATIVOUSUARIO=1", Sql)
                    {
                        CommandTimeout = 360000,
                        CommandType = System.Data.CommandType.Text
                    };
                    // Null arguments become empty strings for the same reason as the PIN parameter
                    // above.
                    SqlCmd.Parameters.AddWithValue("@CODORGANIZACAO", Codigo ?? string.Empty);
                    SqlCmd.Parameters.AddWithValue("@LOGINUSUARIO", Usuario ?? string.Empty);
                    SqlCmd.Parameters.AddWithValue("@SENHAUSUARIO", Senha ?? string.Empty);

                    SqlDataReader SqlRead = SqlCmd.ExecuteReader();

                    if (SqlRead.HasRows)
                    {
                        Result = true;
                    }

                    SqlRead.Close();
                    Sql.Close();

                }

                return Result;

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns eight fields after a leading '#'. After Split('#'), index 0 is empty, CODUSUARIO
        /// is at 1 and USAADMIN is at 8. ATIVOUSUARIO is not filtered, so index 4 lets the caller
        /// spot disabled accounts. Returns an empty string when nothing matches.
        /// </summary>
        internal string Login_Cloud_DadosUsuario_Internal(string Usuario, string Senha, string Codigo, bool MARS)
        {

            string Result = string.Empty;

            using (SqlConnection Sql = new SqlConnection(new Connection().CnEvrolinCloud(MARS)))
            {

                Sql.Open();

                SqlCommand SqlCmd = new SqlCommand("SELECT CODUSUARIO,NOMEUSUARIO,CARGOUSUARIO,ATIVOUSUARIO,EMPRESAS,PERFILLATECH,PIN,USAADMIN FROM USUARIO WHERE CODORGANIZACAO=@CODORGANIZACAO AND LOGINUSUARIO=@LOGINUSUARIO AND SENHAUSUARIO=@SENHAUSUARIO", Sql)
                {
                    CommandTimeout = 360000,
                    CommandType = System.Data.CommandType.Text
                };
                SqlCmd.Parameters.AddWithValue("@CODORGANIZACAO", Codigo ?? string.Empty);
                SqlCmd.Parameters.AddWithValue("@LOGINUSUARIO", Usuario ?? string.Empty);
                SqlCmd.Parameters.AddWithValue("@SENHAUSUARIO", Senha ?? string.Empty);

                SqlDataReader SqlRead = SqlCmd.ExecuteReader();

                if (SqlRead.HasRows)
                {
                    while (SqlRead.Read())
                    {

                        // The last matching row wins. NULL columns become empty segments, so the
                        // field count stays fixed.
                        Result = "#" + SqlRead["CODUSUARIO"].ToString() + "#" + SqlRead["NOMEUSUARIO"].ToString() + "#" + SqlRead["CARGOUSUARIO"].ToString() + "#" + SqlRead["ATIVOUSUARIO"].ToString() + "#" + SqlRead["EMPRESAS"].ToString() + "#" + SqlRead["PERFILLATECH"].ToString() + "#" + SqlRead["PIN"].ToString() + "#" + SqlRead["USAADMIN"].ToString();

                    }
                }

                SqlRead.Close();
                Sql.Close();

            }

            return Result;

        }

    }

}
