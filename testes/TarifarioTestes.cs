/*
 * Checks creating, replacing and refusing tariff plans, reading them back through ObterTarifarios
 * and the per-code ObterDetalheTarifario, whose table has one row per detail with the plan columns
 * beside them.
 */
using System.Data;
using ModuloComum.TelecomunicacoesEnum;
using Telecomunicacoes;
using Xunit;

namespace Testes
{
    public class TarifarioTestes
    {
        private readonly ITarifario tarifario = Factory.CriaServicoTarifario();

        [Fact]
        public void CriarPlanoTarifarioGravaOPlanoEOSeuDetalhe()
        {
            int codigo = BaseDados.CriaTarifario("R", "Criado", true, "91", 0.3, 8, false, "21", 0.6, 0);

            DataRow plano = tarifario.ObterTarifarios("admin", "admin").Tables[0].Select("codTarifario=" + codigo)[0];
            Assert.Equal("R", plano["tipoTarifario"]);
            DataTable detalhe = tarifario.ObterDetalheTarifario("operador", "op", codigo).Tables[0];
            // Both detail rows are kept, the weekday 91 one and the weekend 21 one.
            Assert.Equal(2, detalhe.Rows.Count);
            Assert.Equal(0.6, detalhe.Select("indicativoRedeDestino='21'")[0]["custo"]);
        }

        [Fact]
        public void AlterarPlanoTarifarioSubstituiOPlanoEOSeuDetalhe()
        {
            int codigo = BaseDados.CriaTarifario("R", "Por alterar", true, "91", 0.3, 8, true, "92", 0.4, 8);
            // Called without a code, ObterDetalheTarifario gives the empty plan and detail tables
            // to fill; rows are added in their column order, as in BaseDados.CriaTarifario.
            DataSet ds = tarifario.ObterDetalheTarifario("admin", "admin");
            ds.Tables[0].Rows.Add(null, "A", "Alterado", null, 1.5);
            ds.Tables[1].Rows.Add(null, false, "93", true, "noite", 0.1, 22);

            Assert.Equal(EnumGeral.OPERACAO_REALIZADA_COM_SUCESSO, tarifario.AlterarPlanoTarifario("admin", "admin", codigo, ds));
            DataTable detalhe = tarifario.ObterDetalheTarifario("admin", "admin", codigo).Tables[0];
            // One row left shows the old two detail rows were replaced, not added to.
            Assert.Equal(1, detalhe.Rows.Count);
            Assert.Equal("Alterado", detalhe.Rows[0]["descricao"]);
            Assert.Equal("93", detalhe.Rows[0]["indicativoRedeDestino"]);
        }

        [Fact]
        public void PlanosTarifariosRecusados()
        {
            DataSet ds = tarifario.ObterDetalheTarifario("admin", "admin");
            ds.Tables[0].Rows.Add(null, "R", "Recusado", null, 0);
            // The operator may read tariffs but not create them.
            Assert.Equal(EnumGeral.UtilizadorNaoExiste, tarifario.CriarPlanoTarifario("operador", "op", ds));
            Assert.Equal(EnumGeral.ADataSetTarifarioNaoPodeEstarVazio, tarifario.CriarPlanoTarifario("admin", "admin", new DataSet()));
            Assert.Equal(EnumGeral.ErroAlterarTarifario, tarifario.AlterarPlanoTarifario("admin", "admin", 999, ds));
            Assert.Null(tarifario.ObterTarifarios("admin", "errada"));
        }
    }
}
