/*
 * Builds one invoice row in tblFacturas for one card and period: it sums the finished calls of a
 * non-cancelled, non-prepaid card, using the per-second price stored on each call. Cartao and
 * Cliente call Gerar once per card; the returned code is 0 when there is nothing to bill.
 */
using System;
using System.Data;
using System.Web;
using ModuloComum.TelecomunicacoesEnum;
using System.Data.OleDb;

namespace Telecomunicacoes
{
    /// <summary>
    /// Has no state, so a single instance can be reused for many cards, as Cliente.GerarFacturas
    /// does.
    /// </summary>
    class Factura
    {
        public Factura()
        {
        }

        //Factura as chamadas começadas no período de um cartão pós-pago não cancelado;
        //devolve o código da factura (0 se não houver chamadas a facturar)
        public int Gerar(int codCartao, DateTime dataInicio, DateTime dataFim)
        {
            // Triples follow the ? order: card, the prepaid type "R" that is excluded, period
            // start, period end.
            object[] campos ={ "@codCartao", OleDbType.Integer, codCartao, "@tipoTarifario", OleDbType.WChar, "R",
                "@dataInicio", OleDbType.Date, dataInicio, "@dataFim", OleDbType.Date, dataFim };
            // Only finished calls (activa=false) that start between the two dates, inclusive on
            // both ends, are counted; prepaid and cancelled cards match no rows.
            DataSet ds = UtilBD.ExecuteDataSet("select instanteInicio,instanteFim,precoPorSegundo from (tblComunicacoesEfectuadas inner join tblCartoes on tblComunicacoesEfectuadas.codCartao=tblCartoes.codCartao)" +
                " inner join tblTarifarios on tblCartoes.tarifario=tblTarifarios.codTarifario where tblCartoes.codCartao=? and cancelado=false and tipoTarifario<>?" +
                " and activa=false and instanteInicio>=? and instanteInicio<=?", campos);
            // With nothing to bill no invoice row is written and 0 is returned.
            if (ds.Tables[0].Rows.Count == 0)
                return 0;

            double valorTotal = 0;
            // Example: 60 seconds at 0.005 plus 120 seconds at 0.01 gives 0.3 + 1.2 = 1.5.
            foreach (DataRow chamada in ds.Tables[0].Rows)
                valorTotal += ((DateTime)chamada["instanteFim"] - (DateTime)chamada["instanteInicio"]).TotalSeconds * (double)chamada["precoPorSegundo"];
            campos = new object[] { "@codCartao", OleDbType.Integer, codCartao, "@dataInicio", OleDbType.Date, dataInicio,
                "@dataFim", OleDbType.Date, dataFim, "@valorTotal", OleDbType.Double, valorTotal };
            OleDbConnection conn = UtilBD.CreateOpenConnection();
            try
            {
                // The insert and @@IDENTITY share the connection to return the new codFactura.
                return UtilBD.InsertAndGetID(conn, "insert into tblFacturas(codCartao,dataInicio,dataFim,valorTotal) values(?,?,?,?)", campos);
            }
            finally
            {
                conn.Close();
            }
        }
    }
}
