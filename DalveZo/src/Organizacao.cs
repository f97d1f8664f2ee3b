/*
 * Reads company and store data as '#'-joined strings. DadosEmpresaLocal and ListaDadosEmpresaLocal
 * query the database behind the connection string the caller passes. LojaAberta ignores caller
 * strings and uses the class field Conn, a fixed cloud connection. Each method returns values from
 * the last row it reads, or an empty string when no row is found.
 */
using System;
using System.Data.SqlClient;

namespace DalveZo
{

    public class Organizacao
    {

        public string DadosEmpresaLocal(string Conn)
        {

            try
            {

                return new OrganizacaoInternal().DadosEmpresaLocalInternal(Conn);

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// All three values are compared as given with the LOJAHORA columns; DiaSemana is not
        /// converted in any way.
        /// </summary>
        public string LojaAberta(string CodigoOrganizacao, string CodigoEmpresa, string DiaSemana)
        {

            try
            {

                return new OrganizacaoInternal().LojaAbertaInternal(CodigoOrganizacao, CodigoEmpresa, DiaSemana);

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        public string ListaDadosEmpresaLocal(string Conn)
        {

            try
            {

                return new OrganizacaoInternal().ListaDadosEmpresaLocalInternal(Conn);

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

    }

    internal class OrganizacaoInternal
    {

        /// <summary>
        /// Only LojaAbertaInternal uses this field. The other two methods take a parameter also
        /// named Conn, which hides this field inside them.
        /// </summary>
        private readonly string Conn = "Data Source=cloud-sql.example;Initial Catalog=PmCloud;Persist Security Info=True;User ID=<USER>;Password=<PASSWORD>";

        internal string DadosEmpresaLocalInternal(string Conn)
        {

            try
            {

                string Result = string.Empty;

                using (SqlConnection Sql = new SqlConnection(Conn))
                {

                    Sql.Open();

                    // Reads every EMPRESA row and keeps only the last one. Example: a single row
                    // (1, 10, 3, "Centro") gives "1#10#3#Centro"; a NULL column leaves an empty
                    // segment.
                    SqlDataReader dr = new SqlCommand("SELECT CODORG, CODIGO, LOJA, FANTASIA FROM EMPRESA", Sql)
                    {
                        CommandTimeout = 360000,
                        CommandType = System.Data.CommandType.Text
                    }.ExecuteReader();

                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {

                            Result = dr["CODORG"] + "#" + dr["CODIGO"] + "#" + dr["LOJA"] + "#" + dr["FANTASIA"];

                        }
                    }

                    dr.Close();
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
        /// Returns "HORAINICIAL#HORAFINAL#ATIVOLOJAHORA" for an active slot matching the
        /// organisation, company and weekday. Because of the filter, the third field always carries
        /// the value 1, and an empty string means no active slot matched.
        /// </summary>
        internal string LojaAbertaInternal(string CodigoOrganizacao, string CodigoEmpresa, string DiaSemana)
        {

            try
            {

                string Result = string.Empty;

                // There is no parameter named Conn here, so this resolves to the fixed cloud
                // string in the field.
                using (SqlConnection Sql = new SqlConnection(Conn))
                {

                    Sql.Open();

                    SqlCommand Cmd = new SqlCommand("SELECT HORAINICIAL, HORAFINAL, ATIVOLOJAHORA FROM LOJAHORA WHERE ATIVOLOJAHORA=1 AND CODORGANIZACAO=@CODORGANIZACAO AND CODEMPRESA=@CODEMPRESA AND DIASEMANA=@DIASEMANA", Sql)
                    {
                        CommandTimeout = 360000,
                        CommandType = System.Data.CommandType.Text
                    };
                    Cmd.Parameters.AddWithValue("@CODORGANIZACAO", CodigoOrganizacao ?? string.Empty);
                    Cmd.Parameters.AddWithValue("@CODEMPRESA", CodigoEmpresa ?? string.Empty);
                    Cmd.Parameters.AddWithValue("@DIASEMANA", DiaSemana ?? string.Empty);

                    SqlDataReader dr = Cmd.ExecuteReader();

                    if (dr.HasRows)
                    {
                        // When a day has several active slots, each row overwrites Result and only
                        // the last one read is returned.
                        while (dr.Read())
                        {

                            Result = dr["HORAINICIAL"] + "#" + dr["HORAFINAL"] + "#" + dr["ATIVOLOJAHORA"];

                        }
                    }

                    dr.Close();
                    Sql.Close();

                    // Returning inside the using block still disposes the connection on exit.
                    return Result;

                }

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Runs two queries in sequence on one connection: all LOJAS external codes, then the
        /// EMPRESA row. The two are merged into "CODORG#CODIGO#codes#FANTASIA".
        /// </summary>
        internal string ListaDadosEmpresaLocalInternal(string Conn)
        {

            try
            {

                string Result = string.Empty;

                using (SqlConnection Sql = new SqlConnection(Conn))
                {

                    Sql.Open();

                    string CodigoLojasExterno = string.Empty;

                    #region ARMAZENA TODOS OS CÓDIGOS EXTERNOS ENCONTRADO

                    SqlDataReader SqlReaderCodigoExterno = new SqlCommand("SELECT CODEMPRESAEXTERNO FROM LOJAS", Sql)
                    {
                        CommandTimeout = 360000,
                        CommandType = System.Data.CommandType.Text
                    }.ExecuteReader();

                    if (SqlReaderCodigoExterno.HasRows)
                    {
                        while (SqlReaderCodigoExterno.Read())
                        {

                            // Every code is followed by ';', so codes 5 and 8 give "5;8;". With no
                            // LOJAS rows the list stays empty.
                            CodigoLojasExterno += SqlReaderCodigoExterno["CODEMPRESAEXTERNO"] + ";";

                        }
                    }

                    // This reader must be closed before the next ExecuteReader on the same
                    // connection. Without MultipleActiveResultSets, SqlClient allows only one open
                    // reader per connection.
                    SqlReaderCodigoExterno.Close();

                    #endregion

                    #region SELECIONA A EMPRESA LOCAL

                    SqlDataReader dr = new SqlCommand("SELECT CODORG, CODIGO, FANTASIA FROM EMPRESA", Sql)
                    {
                        CommandTimeout = 360000,
                        CommandType = System.Data.CommandType.Text
                    }.ExecuteReader();

                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {

                            // Example: "1#10#5;8;#Centro". Splitting on '#' still gives four parts
                            // as long as no code contains '#'.
                            Result = dr["CODORG"] + "#" + dr["CODIGO"] + "#" + CodigoLojasExterno + "#" + dr["FANTASIA"];

                        }
                    }

                    dr.Close();

                    #endregion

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
