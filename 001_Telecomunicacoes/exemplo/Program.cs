/*
 * Creates the database from the bd.sql script beside the executable when the configured file is
 * missing, then prints the admin login check as a number and one line per tariff plan with its
 * code, type and description.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.OleDb;
using System.IO;
using Telecomunicacoes;

namespace Exemplo
{
    // Faz a parte de quem chama: cria a base de dados se faltar, valida o administrador e lista os tarifários
    class Program
    {
        static void Main()
        {
            string caminho = ConfigurationManager.AppSettings["CaminhoBDPorDefeito"];
            // An existing file is kept as it is, so bd.sql only runs on the first start.
            if (!File.Exists(caminho))
            {
                OleDbConnection conn = new OleDbConnection();
                conn.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + caminho;
                conn.Open();
                new OleDbCommand(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "bd.sql")), conn).ExecuteNonQuery();
                conn.Close();
            }

            Console.WriteLine("ValidaUtilizador(admin): " + (int)Factory.CriaServicoUtilizador().ValidaUtilizador("admin", "admin"));
            DataSet tarifarios = Factory.CriaServicoTarifario().ObterTarifarios("admin", "admin");
            Console.WriteLine("Tarifários: " + tarifarios.Tables[0].Rows.Count);
            foreach (DataRow linha in tarifarios.Tables[0].Rows)
                Console.WriteLine(linha["codTarifario"] + " " + linha["tipoTarifario"] + " " + linha["descricao"]);
        }
    }
}
