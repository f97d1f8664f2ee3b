using System.Data.SqlClient;
using SqlServer;
using Xunit;

namespace DalveZo.Tests;

[Collection("sql")]
public class DalveZoTests(SqlFixture db)
{
    const string Sql2 = "Data Source=127.0.0.1; Initial Catalog=PMLOCAL; Persist Security Info=True; User ID=sa; Password=<PASSWORD>";

    [Fact]
    public void MontarConexao_BuildsJetAndSqlServerStrings_AndTheSqlServerOneLogsIn()
    {
        // The expected Jet string puts base.mdb in the directory of the written config file, so
        // the database path is taken from where that file lives.
        var jet = db.Config("jet", "07:1", "07:LOCAL", "07:base.mdb");
        Assert.Equal("Provider=Microsoft.Jet.OLEDB.4.0; Data Source=" + Path.GetDirectoryName(jet) + "/base.mdb", new Connection().MontarConexao(jet, true));
        Assert.Equal(Sql2, new Connection().MontarConexao(db.LocalConfig, false));
        var mars = new Connection().MontarConexao(db.LocalConfig, true);
        Assert.Equal(Sql2 + "; MultipleActiveResultSets=True;", mars);
        using var c = new SqlConnection(mars);
        c.Open();
        Assert.Equal("PMLOCAL", c.Database);

        // the login comes from the deployment's settings when they are set
        Environment.SetEnvironmentVariable("DALVEZO_SQL_USUARIO", "pm");
        Environment.SetEnvironmentVariable("DALVEZO_SQL_SENHA", "s3nha");
        // Only the login part changes, so every other part of the string still comes from the
        // config file.
        try { Assert.Equal(Sql2.Replace("User ID=sa; Password=<PASSWORD>", "User ID=pm; Password=s3nha"), new Connection().MontarConexao(db.LocalConfig, false)); }
        finally
        {
            // Clearing both variables restores the sa login for the other tests that share this
            // collection.
            Environment.SetEnvironmentVariable("DALVEZO_SQL_USUARIO", null);
            Environment.SetEnvironmentVariable("DALVEZO_SQL_SENHA", null);
        }
    }

    [Fact]
    public void CloudStrings_NameTheirCatalogs_AndLogIn()
    {
        var cn = new Connection();
        // Each of the three cloud builders runs with and without MARS, six connections in all, and
        // each must open its paired catalog.
        foreach (bool mars in new[] { false, true })
            foreach (var (cs, catalog) in new[] { (cn.CnEvrolinCloud(mars), "PmCloud"), (cn.CnPrineFen(mars), "PrineFen"), (cn.CnPmFinancialCloud(mars), "PMFinancial") })
            {
                Assert.Equal(mars, cs.Contains("MultipleActiveResultSets=True"));
                using var c = new SqlConnection(cs);
                c.Open();
                Assert.Equal(catalog, c.Database);
            }
    }

    /// <summary>
    /// In the fixture, PIN 1111 is an active employee, 2222 an inactive one and 9999 has no row, so
    /// only the first logs in.
    /// </summary>
    [Theory]
    [InlineData("1111", true)]
    [InlineData("2222", false)]
    [InlineData("9999", false)]
    public void LoginLocal_OnlyAnActivePin(string pin, bool ok) => Assert.Equal(ok, new Login().Login_Local(db.LocalConfig, pin, true));

    /// <summary>
    /// The expected text is the 1111 row's id, name and active flag, each preceded by '#'.
    /// </summary>
    [Fact]
    public void LoginLocalDadosUsuario() => Assert.Equal("#7#Ana#True", new Login().Login_Local_DadosUsuario(db.LocalConfig, "1111", false));

    [Fact]
    public void LoginCloud_AndItsUserData()
    {
        Assert.True(new Login().Login_Cloud("joao", "s3nha", "1", true));
        Assert.False(new Login().Login_Cloud("joao", "errada", "1", true));
        Assert.Equal("#5#João#Entregador#True#10;20#MOB#4321#False", new Login().Login_Cloud_DadosUsuario("joao", "s3nha", "1", false));
    }

    [Fact]
    public void CaixaAberto_ReadsTheLastOpenCashBox()
    {
        // MOVCAIXA rows 1 and 3 have a closing time and row 2 does not, so id 2 is the open box
        // even though row 3 is later.
        Assert.Equal(new Dictionary<int, bool> { [2] = true }, new Caixa().CaixaAberto(SqlFixture.Local));
        Assert.Equal("2#" + new DateTime(2024, 5, 2, 8, 30, 0) + "#", new Caixa().CaixaAberto_Full(SqlFixture.Local));

        // a database with no open cash box answers closed
        using var server = new SqlServerStandIn(Path.Combine(db.Dir, "semcaixa.db"), 14331);
        server.Start();
        Assert.Equal(new Dictionary<int, bool> { [0] = false }, new Caixa().CaixaAberto("Data Source=127.0.0.1,14331; User ID=sa; Password=<PASSWORD>"));
    }

    /// <summary>
    /// The expected text follows TIPOINTEGRACAO row 3, with the name column appearing twice after
    /// the two paths.
    /// </summary>
    [Fact]
    public void ObterCredenciais() =>
        Assert.Equal("#user#pw#tok#C:\\PM#C:\\Sis#iFood#iFood#cid#csec", new Credencials().ObterCredenciais(SqlFixture.Local, "3"));

    [Fact]
    public void Empresa_LocalData_ExternalStores_AndOpeningHours()
    {
        var org = new Organizacao();
        Assert.Equal("1#10#Loja 1#Pizzaria", org.DadosEmpresaLocal(SqlFixture.Local));
        // The list form puts the LOJAS codes, each ending in ';', where the store name was.
        Assert.Equal("1#10#9001;9002;#Pizzaria", org.ListaDadosEmpresaLocal(SqlFixture.Local));
        // Company 1, store 10 and day 2 match the open LOJAHORA row, not the closed day-3 row.
        Assert.Equal("08:00#18:00#True", org.LojaAberta("1", "10", "2"));
    }

    /// <summary>
    /// SISTEMA row 4 holds 2.0, so a new version is reported only when the passed version differs.
    /// </summary>
    [Theory]
    [InlineData("1.9", true)]
    [InlineData("2.0", false)]
    public void NovaVersao_WhenTheVersionDiffers(string current, bool expected) => Assert.Equal(expected, new Versao().NovaVersao(current, "4", true));

    [Fact]
    public void ACallOnADatabaseWithoutItsTable_RaisesSqlException()
    {
        var empty = Path.Combine(db.Dir, "empty.db");
        // A zero-byte file gives a database with no tables, so the query fails and the
        // SqlException reaches the caller.
        File.WriteAllBytes(empty, []);
        using var server = new SqlServerStandIn(empty, 14330);
        server.Start();
        Assert.Throws<SqlException>(() => new Caixa().CaixaAberto("Data Source=127.0.0.1,14330; User ID=sa; Password=<PASSWORD>"));
    }
}
