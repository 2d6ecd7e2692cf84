/*
 * Checks that creating a client gives the chosen cards a new phone number and the client code,
 * that the client can be edited through the DataSet ObterCliente returns, and which inputs are
 * refused. Cards are made first with throwaway 93000000x numbers and then reached through the
 * numbers given to CriarCliente.
 */
using System;
using System.Data;
using ModuloComum.TelecomunicacoesEnum;
using Telecomunicacoes;
using Xunit;

namespace Testes
{
    public class ClienteTestes
    {
        private readonly ICliente cliente = Factory.CriaServicoCliente();
        private readonly ICartao cartao = Factory.CriaServicoCartao();
        /// <summary>
        /// Type A plan, prefix 9 at 0.3 on weekdays, created anew for every test instance.
        /// </summary>
        private readonly int plano = BaseDados.CriaTarifario("A", "Clientes " + Guid.NewGuid(), true, "9", 0.3, 0);

        private int CodigoCliente(string nome)
        {
            // Clients are found by name, so each test uses a name no other test creates.
            return (int)cliente.ObterCliente("admin", "admin").Tables[0].Select("nome='" + nome + "'")[0]["codCliente"];
        }

        [Fact]
        public void CriarClienteDaAoCartaoOClienteEONumero()
        {
            int codCartao = cartao.CriaCartao("admin", "admin", 930000001, plano);

            Assert.Equal(EnumGeral.OPERACAO_REALIZADA_COM_SUCESSO,
                cliente.CriarCliente("admin", "admin", "Ana", "Lisboa", "1234567", "7654321", "930000011", codCartao.ToString()));
            // After CriarCliente the card is active under 930000011 rather than the number it was
            // created with.
            DataRow linha = cartao.ObterDetalhesCartaoActivo("930000011").Tables[0].Rows[0];
            Assert.Equal(codCartao, linha["codCartao"]);
            Assert.Equal(CodigoCliente("Ana"), linha["codCliente"]);
        }

        [Fact]
        public void CriarClienteComVariosCartoesEmparelhaNumerosECartoes()
        {
            int primeiro = cartao.CriaCartao("admin", "admin", 930000002, plano);
            int segundo = cartao.CriaCartao("admin", "admin", 930000003, plano);

            // The numbers and card codes are paired by position: the first number goes to the
            // first card.
            Assert.Equal(EnumGeral.OPERACAO_REALIZADA_COM_SUCESSO, cliente.CriarCliente("admin", "admin", "Bruno", "Porto", "2345678", "8765432",
                new[] { "930000022", "930000033" }, new[] { primeiro.ToString(), segundo.ToString() }));
            int codCliente = CodigoCliente("Bruno");
            Assert.Equal("Porto", cliente.ObterCliente("admin", "admin", codCliente).Tables[0].Rows[0]["morada"]);
            Assert.Equal(segundo, cartao.ObterDetalhesCartaoActivo("930000033").Tables[0].Rows[0]["codCartao"]);
            Assert.Equal(codCliente, cartao.ObterDetalhesCartaoActivo("930000022").Tables[0].Rows[0]["codCliente"]);
        }

        [Fact]
        public void AlteraClienteGravaAFormaQueObterClienteDevolve()
        {
            int codCartao = cartao.CriaCartao("admin", "admin", 930000004, plano);
            cliente.CriarCliente("admin", "admin", "Carla", "Braga", "3456789", "9876543", "930000044", codCartao.ToString());
            int codCliente = CodigoCliente("Carla");
            DataSet ds = cliente.ObterCliente("admin", "admin", codCliente);
            // Changes are made in the DataSet returned by ObterCliente and handed back whole to
            // AlteraCliente.
            ds.Tables[0].Rows[0]["morada"] = "Faro";

            Assert.Equal(EnumGeral.OPERACAO_REALIZADA_COM_SUCESSO, cliente.AlteraCliente("admin", "admin", codCliente, ds));
            Assert.Equal("Faro", cliente.ObterCliente("admin", "admin", codCliente).Tables[0].Rows[0]["morada"]);
            // A two-digit BI number fails validation, so the update is refused with a conversion
            // error.
            ds.Tables[0].Rows[0]["numeroBI"] = "12";
            Assert.Equal(EnumGeral.ERRO_CONVERSAO_VALORES, cliente.AlteraCliente("admin", "admin", codCliente, ds));
        }

        [Fact]
        public void ClientesRecusados()
        {
            int codCartao = cartao.CriaCartao("admin", "admin", 930000005, plano);

            Assert.Equal(EnumGeral.ERRO_CONVERSAO_VALORES, cliente.CriarCliente("admin", "admin", "D", "M", "123", "7654321", "930000055", codCartao.ToString()));
            Assert.Equal(EnumGeral.CARTAO_INVALIDO, cliente.CriarCliente("admin", "admin", "D", "M", "1234567", "7654321", "930000055", "999"));
            // A wrong password is refused even when every other value is valid.
            Assert.Equal(EnumGeral.UtilizadorNaoExiste, cliente.CriarCliente("admin", "errada", "D", "M", "1234567", "7654321", "930000055", codCartao.ToString()));
            // ObterCliente signals a failed login with null rather than a status code.
            Assert.Null(cliente.ObterCliente("admin", "errada"));
        }
    }
}
