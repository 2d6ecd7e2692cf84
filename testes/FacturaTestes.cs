/*
 * Checks invoice generation for a period by the card service, for all cards or one number, and by
 * the client service for one client. Cards come from CartaoComChamadas, each with its own tariff
 * and 94000000x number, and ValorFacturado sums tblFacturas for a card, giving DBNull when the
 * card has no invoice.
 */
using System;
using System.Data;
using ModuloComum.TelecomunicacoesEnum;
using Telecomunicacoes;
using Xunit;

namespace Testes
{
    public class FacturaTestes
    {
        private static readonly DateTime Inicio = new DateTime(2027, 3, 1), Fim = new DateTime(2027, 3, 31);
        private readonly ICartao cartao = Factory.CriaServicoCartao();
        private readonly IChamada chamada = Factory.CriaServicoChamada();

        // Cria um cartão do tipo de tarifário dado, a 0,6 por minuto, com uma chamada de 60 s no período e outra fora dele
        private int CartaoComChamadas(string tipoTarifario, int numero, int codCliente = 0)
        {
            // Weekday and weekend rows both charge 0.6 per minute from hour 0, so every call costs
            // 0.01 per second whatever its day or hour.
            int codCartao = cartao.CriaCartao("admin", "admin", codCliente, numero, "2027-01-01", 10,
                BaseDados.CriaTarifario(tipoTarifario, "Facturas " + numero, true, "9", 0.6, 0, false, "9", 0.6, 0));
            chamada.RegistaChamada("admin", "admin", numero.ToString(), "919999999", 60, Inicio.AddDays(1));
            chamada.RegistaChamada("admin", "admin", numero.ToString(), "919999999", 120, Inicio.AddDays(-1));
            return codCartao;
        }

        private static object ValorFacturado(int codCartao)
        {
            return BaseDados.Executa("select sum(valorTotal) from tblFacturas where codCartao=" + codCartao);
        }

        [Fact]
        public void GerarFacturasFacturaOsCartoesPosPagos()
        {
            int primeiro = CartaoComChamadas("A", 940000001), segundo = CartaoComChamadas("A", 940000002);
            chamada.RegistaChamada("admin", "admin", "940000002", "919999999", 30, Inicio.AddDays(2));
            int prePago = CartaoComChamadas("R", 940000003);

            // An operator login is enough to generate invoices.
            Assert.Equal(EnumGeral.OPERACAO_REALIZADA_COM_SUCESSO, cartao.GerarFacturas("operador", "op", Inicio, Fim));
            // 0.6 is the 60 s call alone; the 120 s call before Inicio would have added 1.2.
            Assert.Equal(0.6, (double)ValorFacturado(primeiro), 9);
            // The extra 30 s call adds 0.3, giving 0.9.
            Assert.Equal(0.9, (double)ValorFacturado(segundo), 9);
            // The type R card gets no invoice, so the sum over no rows is SQL NULL, read back as
            // DBNull.
            Assert.Equal(DBNull.Value, ValorFacturado(prePago));
        }

        [Fact]
        public void GerarFacturasDoNumeroFacturaSoOSeuCartao()
        {
            int doNumero = CartaoComChamadas("A", 940000004), outro = CartaoComChamadas("A", 940000005);

            Assert.Equal(EnumGeral.OPERACAO_REALIZADA_COM_SUCESSO, cartao.GerarFacturas("admin", "admin", Inicio, Fim, "940000004"));
            Assert.Equal(0.6, (double)ValorFacturado(doNumero), 9);
            Assert.Equal(DBNull.Value, ValorFacturado(outro));
            Assert.Equal(EnumGeral.CARTAO_INVALIDO, cartao.GerarFacturas("admin", "admin", Inicio, Fim, "940000009"));
            Assert.Equal(EnumGeral.UtilizadorNaoExiste, cartao.GerarFacturas("admin", "errada", Inicio, Fim));
        }

        [Fact]
        public void GerarFacturasDoClienteDevolveAsSuasFacturas()
        {
            // Client codes 60 and 61 are set straight on the cards; no client rows are created for
            // them.
            int doCliente = CartaoComChamadas("A", 940000006, 60);
            CartaoComChamadas("A", 940000007, 61);

            DataTable facturas = Factory.CriaServicoCliente().GerarFacturas("admin", "admin", 60, Inicio, Fim).Tables["Facturas"];
            Assert.Single(facturas.Rows);
            Assert.Equal(doCliente, facturas.Rows[0]["codCartao"]);
            Assert.Equal(0.6, (double)facturas.Rows[0]["valorTotal"], 9);
            Assert.Null(Factory.CriaServicoCliente().GerarFacturas("admin", "errada", 60, Inicio, Fim));
        }
    }
}
