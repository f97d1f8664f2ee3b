/*
 * Reports whether a MOVCAIXA session is still open by reading the newest MOVCAIXA row whose
 * FECHAMENTO is null. The public Caixa class only forwards each call to CaixaInternal.
 * CaixaInternal opens a new SqlConnection from the caller's connection string on every call, so
 * nothing is shared between calls. CaixaAberto returns a one-entry dictionary keyed by IDCAIXA.
 * CaixaAberto_Full returns the same row as a '#'-joined string.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace DalveZo
{

    public class Caixa
    {

        /// <summary>
        /// Returns exactly one entry: {IDCAIXA, true} when an unclosed row exists, otherwise {0,
        /// false}. Query exceptions propagate to the caller.
        /// </summary>
        public Dictionary<int, bool> CaixaAberto(string Conn)
        {

            try
            {

                return new CaixaInternal().CaixaAbertoInternal(Conn);

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        public string CaixaAberto_Full(string Conn)
        {

            try
            {

                return new CaixaInternal().CaixaAberto_FullInternal(Conn);

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

    }

    internal class CaixaInternal
    {

        internal Dictionary<int, bool> CaixaAbertoInternal(string Conn)
        {

            try
            {

                Dictionary<int, bool> Caixa = new Dictionary<int, bool>();

                // Zero doubles as the "no row found" marker checked after the query, so a row with
                // IDCAIXA 0 would be reported as {0, false}.
                int CodCaixa = 0;
                string Fechamento = string.Empty;

                using (SqlConnection Sql = new SqlConnection(Conn))
                {

                    Sql.Open();

                    // The IS NULL filter, TOP 1 and the descending order together pick the highest
                    // open IDCAIXA, so the loop below reads at most one row.
                    SqlDataReader SqlRead = new SqlCommand("SELECT TOP 1 IDCAIXA, FECHAMENTO FROM MOVCAIXA WHERE FECHAMENTO IS NULL ORDER BY IDCAIXA DESC", Sql)
                    {
                        CommandTimeout = 360000,
                        CommandType = System.Data.CommandType.Text
                    }.ExecuteReader();

                    if (SqlRead.HasRows)
                    {
                        while (SqlRead.Read())
                        {

                            CodCaixa = SqlRead.GetInt32(0);
                            // For a NULL column the indexer returns DBNull.Value, whose ToString()
                            // is an empty string. Because the query selects only rows with a null
                            // FECHAMENTO, Fechamento is left empty.
                            Fechamento = SqlRead["FECHAMENTO"] != null ? SqlRead["FECHAMENTO"].ToString() : null;

                        }

                    }

                    SqlRead.Close();
                    Sql.Close();

                    // Example: row (IDCAIXA 42, FECHAMENTO NULL) leaves CodCaixa 42 and Fechamento
                    // empty, giving {42, true}. With no open row, CodCaixa stays 0, giving {0,
                    // false}.
                    if (CodCaixa == 0 || !string.IsNullOrEmpty(Fechamento))
                    {
                        Caixa.Add(0, false);
                    }
                    else
                    {
                        Caixa.Add(CodCaixa, true);
                    }

                }

                return Caixa;

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Returns "IDCAIXA#ABERTURA#FECHAMENTO" for the newest open row, or an empty string when
        /// there is none.
        /// </summary>
        internal string CaixaAberto_FullInternal(string Conn)
        {

            try
            {

                string Result = string.Empty;

                using (SqlConnection Sql = new SqlConnection(Conn))
                {

                    Sql.Open();

                    SqlDataReader SqlRead = new SqlCommand("SELECT TOP 1 IDCAIXA, ABERTURA, FECHAMENTO FROM MOVCAIXA WHERE FECHAMENTO IS NULL ORDER BY IDCAIXA DESC", Sql)
                    {
                        CommandTimeout = 360000,
                        CommandType = System.Data.CommandType.Text
                    }.ExecuteReader();

                    if (SqlRead.HasRows)
                    {
                        while (SqlRead.Read())
                        {

                            // Concatenating DBNull adds nothing, so the null FECHAMENTO leaves a
                            // trailing '#', as in "42#<ABERTURA text>#". ABERTURA is formatted by
                            // its column type's ToString under the current culture.
                            Result = SqlRead["IDCAIXA"] + "#" + SqlRead["ABERTURA"] + "#" + SqlRead["FECHAMENTO"];

                        }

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

    }

}
