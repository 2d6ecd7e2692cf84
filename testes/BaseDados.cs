using System;
using System.Configuration;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Runtime.CompilerServices;
using ModuloComum.TelecomunicacoesEnum;
using Telecomunicacoes;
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

        // Cria um tarifário pela Factory e devolve o seu código; cada detalhe: semana, indicativo, custo, hora de início
        public static int CriaTarifario(string tipoTarifario, string descricao, params object[] detalhe)
        {
            ITarifario tarifario = Factory.CriaServicoTarifario();
            DataSet ds = tarifario.ObterDetalheTarifario("admin", "admin");
            ds.Tables["Tarifario"].Rows.Add(null, tipoTarifario, descricao, new DateTime(2026, 1, 1), 0.5);
            for (int i = 0; i < detalhe.Length; i += 4)
                ds.Tables["TarifarioDetalhe"].Rows.Add(null, detalhe[i], detalhe[i + 1], false, "periodo", detalhe[i + 2], detalhe[i + 3]);
            Assert.Equal(EnumGeral.OPERACAO_REALIZADA_COM_SUCESSO, tarifario.CriarPlanoTarifario("admin", "admin", ds));
            return (int)tarifario.ObterTarifarios("admin", "admin").Tables[0].Select("descricao='" + descricao + "'")[0]["codTarifario"];
        }
    }
}
