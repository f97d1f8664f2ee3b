/*
 * Decides whether a new system version is available by reading VERSAOSISTEMA for one CODIGOSISTEMA
 * from the cloud database reached through Connection.CnEvrolinCloud. It then compares that value
 * with the caller's version string.
 */
using System;
using System.Data.SqlClient;

namespace DalveZo
{
    public class Versao
    {

        public bool NovaVersao(string VersaoAtual, string CodigoSistema, bool MARS)
        {

            try
            {

                return new VersaoInternal().NovaVersaoInternal(VersaoAtual, CodigoSistema, MARS);

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

    }

    internal class VersaoInternal
    {

        /// <summary>
        /// Returns true whenever the trimmed strings differ, not only when the stored version is
        /// higher: "1.2" against "1.1" is true, and so is "1.1" against "1.2". A null VersaoAtual
        /// throws at Trim.
        /// </summary>
        internal bool NovaVersaoInternal(string VersaoAtual, string CodigoSistema, bool MARS)
        {

            try
            {

                bool Result = false;

                // Stays empty when no row matches, so any non-blank VersaoAtual then yields true.
                string Versao = string.Empty;

                using (SqlConnection Sql = new SqlConnection(new Connection().CnEvrolinCloud(MARS)))
                {

                    Sql.Open();

                    SqlCommand SqlCmd = new SqlCommand("SELECT VERSAOSISTEMA FROM SISTEMA WHERE CODIGOSISTEMA = @CODIGOSISTEMA", Sql)
                    {
                        CommandTimeout = 360000,
                        CommandType = System.Data.CommandType.Text
                    };
                    SqlCmd.Parameters.AddWithValue("@CODIGOSISTEMA", CodigoSistema);

                    SqlDataReader SqlRead = SqlCmd.ExecuteReader();

                    if (SqlRead.HasRows)
                    {

                        while (SqlRead.Read())
                        {

                            // The name is matched case-insensitively after an exact match fails,
                            // so "VersaoSistema" finds the VERSAOSISTEMA column. If several rows
                            // match, the last one wins.
                            Versao = SqlRead["VersaoSistema"].ToString();

                        }

                    }

                    SqlRead.Close();
                    Sql.Close();

                    if (VersaoAtual.Trim() != Versao.Trim())
                    {
                        Result = true;
                    }
                    else
                    {
                        Result = false;
                    }

                }

                return Result;

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

    }

}
