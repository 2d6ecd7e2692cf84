/*
 * Drives the card service through each CriaCartao overload, plan changes, number association,
 * cancellation and the refused cases, reading results back through ObterDetalhesCartaoActivo or
 * plain SQL. Each test works on its own 91000000x phone numbers, since all tests share one
 * database that is built once per run.
 */
using System;
using System.Data;
using ModuloComum.TelecomunicacoesEnum;
using Telecomunicacoes;
using Xunit;

namespace Testes
{
    public class CartaoTestes
    {
        private readonly ICartao cartao = Factory.CriaServicoCartao();
        /// <summary>
        /// xUnit builds the class anew for each test, so every test gets a fresh type R plan,
        /// prefix 9 at 0.3 from hour 0 on weekdays; the Guid keeps the description unique, as
        /// CriaTarifario finds the new code by description.
        /// </summary>
        private readonly int plano = BaseDados.CriaTarifario("R", "Cartões " + Guid.NewGuid(), true, "9", 0.3, 0);

        [Fact]
        public void CriaCartaoComInteirosDevolveOCodigoDoCartao()
        {
            int codCartao = cartao.CriaCartao("admin", "admin", 910000001, plano);
            DataRow linha = cartao.ObterDetalhesCartaoActivo("910000001").Tables[0].Rows[0];
            Assert.Equal(codCartao, linha["codCartao"]);
            Assert.Equal(0.0, linha["saldoActual"]);

            // This overload takes client code, number, emission date as text, starting balance and
            // plan, and an operator may call it too; 12.5f is exact in binary, so it compares
            // equal as a double.
            codCartao = cartao.CriaCartao("operador", "op", 7, 910000002, "2026-02-03", 12.5f, plano);
            linha = cartao.ObterDetalhesCartaoActivo("910000002").Tables[0].Rows[0];
            Assert.Equal(codCartao, linha["codCartao"]);
            Assert.Equal(7, linha["codCliente"]);
            Assert.Equal(new DateTime(2026, 2, 3), linha["dataEmissao"]);
            Assert.Equal(12.5, linha["saldoActual"]);
        }

        [Fact]
        public void CriaCartaoPorNumeroEAlteraPlanoTarifario()
        {
            Assert.Equal(EnumGeral.OPERACAO_REALIZADA_COM_SUCESSO, cartao.CriaCartao("admin", "admin", "910000003"));
            // The string overloads return only a status, so the new code is taken as the highest
            // codCartao, which holds because tests run one at a time.
            string primeiro = BaseDados.Executa("select max(codCartao) from tblCartoes").ToString();
            // The trailing 8 is stored as the client code and survives the later plan change.
            Assert.Equal(EnumGeral.OPERACAO_REALIZADA_COM_SUCESSO, cartao.CriaCartao("admin", "admin", "910000004", 8));
            string segundo = BaseDados.Executa("select max(codCartao) from tblCartoes").ToString();

            Assert.Equal(EnumGeral.OPERACAO_REALIZADA_COM_SUCESSO, cartao.AlteraPlanoTarifario("admin", "admin", "910000003", primeiro, plano));
            Assert.Equal(EnumGeral.OPERACAO_REALIZADA_COM_SUCESSO, cartao.AlteraPlanoTarifario("admin", "admin", "910000004", segundo, plano));
            Assert.Equal(plano, cartao.ObterDetalhesCartaoActivo("910000003").Tables[0].Rows[0]["tarifario"]);
            Assert.Equal(8, cartao.ObterDetalhesCartaoActivo("910000004").Tables[0].Rows[0]["codCliente"]);
        }

        [Fact]
        public void CriaCartaoPorPlanoEAssociaNumeroAoCartao()
        {
            Assert.Equal(EnumGeral.OPERACAO_REALIZADA_COM_SUCESSO, cartao.CriaCartao("admin", "admin", plano));
            string codCartao = BaseDados.Executa("select max(codCartao) from tblCartoes").ToString();

            Assert.Equal(EnumGeral.OPERACAO_REALIZADA_COM_SUCESSO, cartao.AssociaNumeroAoCartao("admin", "admin", codCartao, "910000005"));
            // For a phone number, ObterNumeroDeCartao gives back the card code as text.
            Assert.Equal(codCartao, cartao.ObterNumeroDeCartao("admin", "admin", "910000005"));
        }

        [Fact]
        public void CancelarCartaoTiraOCartaoDosActivos()
        {
            int antigo = cartao.CriaCartao("admin", "admin", 910000006, plano);
            int novo = cartao.CriaCartao("admin", "admin", 910000006, plano);

            Assert.Equal(EnumGeral.OPERACAO_REALIZADA_COM_SUCESSO, cartao.CancelarCartao("admin", "admin", antigo.ToString(), "910000006"));
            DataTable activos = cartao.ObterDetalhesCartaoActivo("910000006").Tables[0];
            Assert.Single(activos.Rows);
            Assert.Equal(novo, activos.Rows[0]["codCartao"]);
            Assert.Equal(EnumGeral.CARTAO_INVALIDO, cartao.CancelarCartao("admin", "admin", antigo.ToString(), "910000006"));
        }

        [Fact]
        public void CartoesRecusados()
        {
            // The int-returning overload reports a wrong password or an unknown plan as -1 instead
            // of an EnumGeral value.
            Assert.Equal(-1, cartao.CriaCartao("admin", "errada", 910000007, plano));
            Assert.Equal(-1, cartao.CriaCartao("admin", "admin", 910000007, 999));
            Assert.Equal(EnumGeral.UtilizadorNaoExiste, cartao.CriaCartao("admin", "errada", "910000007"));
            Assert.Equal(EnumGeral.ERRO_CONVERSAO_VALORES, cartao.CriaCartao("admin", "admin", "91000"));
            Assert.Equal(EnumGeral.CARTAO_INVALIDO, cartao.AssociaNumeroAoCartao("admin", "admin", "999", "910000007"));
            Assert.Null(cartao.ObterNumeroDeCartao("admin", "admin", "910000007"));
        }
    }
}
