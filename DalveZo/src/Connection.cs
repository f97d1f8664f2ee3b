/*
 * Builds connection strings for the other classes. MontarConexao reads a config file and keeps, in
 * order, the lines starting with "07". The value of the first such line chooses a Jet OLEDB file
 * string (1) or a SQL Server string (2); the second and third lines supply the server and the
 * database. The Cn methods return fixed cloud strings, and the MARS flag only adds
 * MultipleActiveResultSets=True. LoginInternal and VersaoInternal get their connections here.
 * MontarConexao rethrows errors, while the Cn wrappers turn any exception into null.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace DalveZo
{

    public class Connection
    {

        /// <summary>
        /// File and parsing errors are rethrown, such as a missing file or fewer than three "07"
        /// lines. Callers like LoginInternal therefore see them while building their SqlConnection.
        /// </summary>
        public string MontarConexao(string ArquivoConfig, bool MARS)
        {

            try
            {

                return new ConnectionInternal().MontarConexaoInternal(ArquivoConfig, MARS);

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        public string CnEvrolinCloud(bool MARS)
        {

            try
            {

                return new ConnectionInternal().CnEvrolinCloudInternal(MARS);

            }
            catch (Exception)
            {
                return null;
            }

        }

        public string CnPrineFen(bool MARS)
        {

            try
            {

                return new ConnectionInternal().CnPrineFenCloudInternal(MARS);

            }
            catch (Exception)
            {
                return null;
            }

        }

        public string CnPmFinancialCloud(bool MARS)
        {

            try
            {

                return new ConnectionInternal().CnPMFinancialCloudInternal(MARS);

            }
            catch (Exception)
            {
                return null;
            }

        }

    }

    internal class ConnectionInternal
    {

        /// <summary>
        /// The SQL Server user and password for mode 2 come from the DALVEZO_SQL_USUARIO and
        /// DALVEZO_SQL_SENHA environment variables. They are read when the instance is created and
        /// fall back to the fixed defaults when a variable is unset.
        /// </summary>
        private readonly string Usuario = Environment.GetEnvironmentVariable("DALVEZO_SQL_USUARIO") ?? "sa";
        private readonly string Senha = Environment.GetEnvironmentVariable("DALVEZO_SQL_SENHA") ?? "<PASSWORD>";

        internal string MontarConexaoInternal(string ArquivoConfig, bool MARS)
        {

            #region CONEXÃO
            /*
             
               BANCO LOCAL(POSTO) /BANCO REMOTO(MATRIZ)
             
               07:X         >>> X=1 : BANCO LOCAL     X=2 : BANCO REMOTO  

               Banco 1 -> LOCAL
               Banco 2 -> REMOTO
            */
            #endregion

            #region VARIAVEIS
            string strConexao = string.Empty;
            #endregion

            #region INTERNAL
            List<string> Lista = new List<string>();
            // The file is read before the try block, so a missing or unreadable file throws
            // straight to the caller.
            string[] lines = File.ReadAllLines(ArquivoConfig);
            #endregion

            try
            {

                foreach (string item in lines)
                {

                    if (!string.IsNullOrEmpty(item))
                    {

                        // Empty lines are skipped by the check above, but a one-character line
                        // makes Substring(0, 2) throw ArgumentOutOfRangeException and aborts the
                        // whole parse.
                        if ((item.Substring(0, 2).Equals("07")))
                        {
                            Lista.Add(item);
                        }

                    }

                }

                // Lista is indexed by order of appearance: [0] is the mode, [1] the server and [2]
                // the database or file name. Split(':')[1] keeps only the text between the first
                // and second colon. Example: "07:2", "07:SRV01", "07:BASE" give Data Source=SRV01;
                // Initial Catalog=BASE.
                if (Lista[0].Split(':')[1].Equals("1"))
                {

                    // Removing the config file name leaves its folder, so the file named in
                    // Lista[2] is resolved next to it. Example: "...\app\pmconfig.ini" with
                    // "07:dados.mdb" gives Data Source=...\app\dados.mdb.
                    ArquivoConfig = ArquivoConfig.Replace("pmconfig.ini", "");
                    strConexao = "Provider=Microsoft.Jet.OLEDB.4.0; Data Source=" + ArquivoConfig + Lista[2].Split(':')[1];

                }

                // A mode value other than "1" or "2" leaves strConexao empty, and that empty
                // string is returned.
                if (Lista[0].Split(':')[1].Equals("2"))
                {

                    // Both branches build the same string; MARS only appends
                    // MultipleActiveResultSets=True.
                    if (MARS)
                        strConexao = "Data Source=" + Lista[1].Split(':')[1] + "; Initial Catalog=" + Lista[2].Split(':')[1] + "; Persist Security Info=True; User ID=" + Usuario + "; Password=" + Senha + "; MultipleActiveResultSets=True;";
                    else
                        strConexao = "Data Source=" + Lista[1].Split(':')[1] + "; Initial Catalog=" + Lista[2].Split(':')[1] + "; Persist Security Info=True; User ID=" + Usuario + "; Password=" + Senha;

                }

                return strConexao;

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Returns the fixed PmCloud string, with MARS deciding whether
        /// MultipleActiveResultSets=True is appended. LoginInternal and VersaoInternal connect
        /// through this method.
        /// </summary>
        internal string CnEvrolinCloudInternal(bool MARS)
        {

            try
            {

                if (MARS)
                    return "Data Source=cloud-sql.example; Initial Catalog=PmCloud; Persist Security Info=True; User ID=<USER>; Password=<PASSWORD>; MultipleActiveResultSets=True";
                else
                    return "Data Source=cloud-sql.example; Initial Catalog=PmCloud; Persist Security Info=True; User ID=<USER>; Password=<PASSWORD>";

            }
            catch (Exception)
            {
                return null;
            }

        }

        /// <summary>
        /// Same pattern as CnEvrolinCloudInternal, pointing at the PrineFen catalog.
        /// </summary>
        internal string CnPrineFenCloudInternal(bool MARS)
        {

            try
            {

                if (MARS)
                    return "Data Source=cloud-sql.example; Initial Catalog=PrineFen; Persist Security Info=True; User ID=<USER>; Password=<PASSWORD>; MultipleActiveResultSets=True";
                else
                    return "Data Source=cloud-sql.example; Initial Catalog=PrineFen; Persist Security Info=True; User ID=<USER>; Password=<PASSWORD>";

            }
            catch (Exception)
            {
                return null;
            }

        }

        /// <summary>
        /// Same pattern again, pointing at the PMFinancial catalog.
        /// </summary>
        internal string CnPMFinancialCloudInternal(bool MARS)
        {

            try
            {

                if (MARS)
                    return "Data Source=cloud-sql.example; Initial Catalog=PMFinancial; Persist Security Info=True; User ID=<USER>; Password=<PASSWORD>; MultipleActiveResultSets=True";
                else
                    return "Data Source=cloud-sql.example; Initial Catalog=PMFinancial; Persist Security Info=True; User ID=<USER>; Password=<PASSWORD>";

            }
            catch (Exception)
            {
                return null;
            }

        }

    }

}
