/*
 * Checks login validation and name lookup against the admin account from bd.sql and the operator
 * row that BaseDados adds at start-up.
 */
using ModuloComum.TelecomunicacoesEnum;
using Telecomunicacoes;
using Xunit;

namespace Testes
{
    public class UtilizadorTestes
    {
        private readonly IUtilizador utilizador = Factory.CriaServicoUtilizador();

        [Fact]
        public void ValidaUtilizadorDistingueAdministradorOperadorEPasswordErrada()
        {
            Assert.Equal(EnumGeral.UTILIZADOR_ADMINISTRADOR, utilizador.ValidaUtilizador("admin", "admin"));
            Assert.Equal(EnumGeral.UTILIZADOR_AUTENTICACAO_SUCESSO, utilizador.ValidaUtilizador("operador", "op"));
            Assert.Equal(EnumGeral.UTILIZADOR_INVALIDO, utilizador.ValidaUtilizador("admin", "errada"));
        }

        [Fact]
        public void ObterNomeDaONomeDoLoginPesquisado()
        {
            Assert.Equal("Operador", utilizador.ObterNome("admin", "admin", "operador"));
            // An unknown login and a wrong caller password both give null, so the result alone
            // doesn't tell them apart.
            Assert.Null(utilizador.ObterNome("admin", "admin", "ninguem"));
            Assert.Null(utilizador.ObterNome("admin", "errada", "operador"));
        }
    }
}
