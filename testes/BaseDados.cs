using System;
using System.Configuration;
using System.Data.OleDb;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Testes
{
    // A base de dados dos testes, criada de novo a partir de bd.sql antes de qualquer teste
    static class BaseDados
    {
        [ModuleInitializer]
        internal static void Criar()
        {
            // o testhost não lê por si o ficheiro de configuração dos testes
            AppDomain.CurrentDomain.SetData("APP_CONFIG_FILE", "Testes.dll.config");
            File.Delete(ConfigurationManager.AppSettings["CaminhoBDPorDefeito"]);
            Executa(File.ReadAllText("bd.sql"));
            Executa("insert into tblUtilizadores (nome, tipoUtilizador, login, password) values ('Operador', 2, 'operador', 'op')");
        }

        public static object Executa(string sql)
        {
            OleDbConnection conn = new OleDbConnection();
            conn.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + ConfigurationManager.AppSettings["CaminhoBDPorDefeito"];
            conn.Open();
            object resultado = new OleDbCommand(sql, conn).ExecuteScalar();
            conn.Close();
            return resultado;
        }
    }
}
