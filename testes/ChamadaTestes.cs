/*
 * Checks starting, ending and one-shot registration of calls, with the charge taken from the
 * card's tariff, the dialled prefix, weekday or weekend and the hour. Each test makes fresh
 * tariffs and uses its own 92000000x numbers; Segunda is a Monday at 10:00 and other times are
 * offsets from it.
 */
using System;
using ModuloComum.TelecomunicacoesEnum;
using Telecomunicacoes;
using Xunit;

namespace Testes
{
    public class ChamadaTestes
    {
        private static readonly DateTime Segunda = new DateTime(2026, 12, 14, 10, 0, 0);
        private readonly IChamada chamada = Factory.CriaServicoChamada();
        private readonly ICartao cartao = Factory.CriaServicoCartao();

        // Semana: indicativo 92 a 0,6 desde as 8h e a 0,3 desde as 21h, 921 a 1,2; fim de semana: 9 a 0,12
        private int Tarifario(string tipo)
        {
            return BaseDados.CriaTarifario(tipo, "Chamadas " + Guid.NewGuid(), true, "92", 0.6, 8, true, "92", 0.3, 21, true, "921", 1.2, 0, false, "9", 0.12, 0);
        }

        private double Saldo(string numero)
        {
            return (double)cartao.ObterDetalhesCartaoActivo(numero).Tables[0].Rows[0]["saldoActual"];
        }

        [Fact]
        public void IniciaChamadaVerificaUtilizadorCartaoESaldo()
        {
            cartao.CriaCartao("admin", "admin", 920000001, Tarifario("R"));
            cartao.CriaCartao("admin", "admin", 920000002, Tarifario("A"));

            Assert.Equal(EnumGeral.UtilizadorNaoExiste, chamada.IniciaChamada("admin", "errada", "920000002", "929999999", Segunda));
            Assert.Equal(EnumGeral.NumeroNaoTemCartaoAssociado, chamada.IniciaChamada("admin", "admin", "920000009", "929999999", Segunda));
            // Cards made with the short CriaCartao overload start at zero balance, so the type R
            // plan is refused for lack of balance while the type A plan gives
            // HaCartaoMasNaoHaSaldoActual, the same code a postpaid call gets in a later test.
            Assert.Equal(EnumGeral.SemSaldoParaTarifario, chamada.IniciaChamada("admin", "admin", "920000001", "929999999", Segunda));
            Assert.Equal(EnumGeral.HaCartaoMasNaoHaSaldoActual, chamada.IniciaChamada("admin", "admin", "920000002", "929999999", Segunda));
        }

        [Fact]
        public void ChamadaPrePagaDescontaOSeuValorNoSaldo()
        {
            cartao.CriaCartao("admin", "admin", 0, 920000003, "2026-01-01", 10, Tarifario("R"));

            Assert.Equal(EnumGeral.ChamadaComHistorico, chamada.IniciaChamada("operador", "op", "920000003", "929999999", Segunda));
            Assert.Equal(EnumGeral.JaExisteUmaChamada, chamada.IniciaChamada("operador", "op", "920000003", "929999999", Segunda));
            Assert.Equal(EnumGeral.OPERACAO_REALIZADA_COM_SUCESSO, chamada.FinalizaChamada("operador", "op", "920000003", Segunda.AddMinutes(2)));
            // Two minutes at the weekday rate of 0.6 per minute for prefix 92 take 1.2 off the
            // balance of 10.
            Assert.Equal(10 - 1.2, Saldo("920000003"), 9);
            Assert.Equal(EnumGeral.OPERACAO_REALIZADA_COM_INSUCESO, chamada.FinalizaChamada("operador", "op", "920000003", Segunda.AddMinutes(3)));
        }

        [Fact]
        public void ChamadaPosPagaFicaRegistadaSemMexerNoSaldo()
        {
            cartao.CriaCartao("admin", "admin", 0, 920000004, "2026-01-01", 5, Tarifario("A"));

            Assert.Equal(EnumGeral.HaCartaoMasNaoHaSaldoActual, chamada.IniciaChamada("admin", "admin", "920000004", "929999999", Segunda));
            Assert.Equal(EnumGeral.OPERACAO_REALIZADA_COM_SUCESSO, chamada.FinalizaChamada("admin", "admin", "920000004", Segunda.AddMinutes(2)));
            Assert.Equal(5, Saldo("920000004"));
            // The balance stays untouched and the closed call keeps a per-second price of 0.01,
            // that is 0.6 per minute divided by 60.
            Assert.Equal(0.01, BaseDados.Executa("select precoPorSegundo from tblComunicacoesEfectuadas where numeroOrigem='920000004' and activa=false"));
        }

        [Fact]
        public void RegistaChamadaCobraPeloIndicativoDiaEPeriodo()
        {
            cartao.CriaCartao("admin", "admin", 0, 920000005, "2026-01-01", 100, Tarifario("R"));

            Assert.Equal(EnumGeral.OPERACAO_REALIZADA_COM_SUCESSO, chamada.RegistaChamada("admin", "admin", "920000005", "929999999", 60, Segunda));
            Assert.Equal(100 - 0.6, Saldo("920000005"), 9);
            // Eight hours earlier is 02:00; the 0.3 charge shows the 21h rate runs past midnight
            // until the 8h rate, bringing the total to 0.9.
            chamada.RegistaChamada("admin", "admin", "920000005", "929999999", 60, Segunda.AddHours(-8));
            Assert.Equal(100 - 0.9, Saldo("920000005"), 9);
            // Number 921999999 matches both 92 and 921, and the 1.2 charge shows the 921 row is
            // chosen over the 92 rows.
            chamada.RegistaChamada("admin", "admin", "920000005", "921999999", 60, Segunda);
            Assert.Equal(100 - 2.1, Saldo("920000005"), 9);
            // Five days on is Saturday, where only the weekend prefix 9 at 0.12 applies.
            chamada.RegistaChamada("admin", "admin", "920000005", "929999999", 60, Segunda.AddDays(5));
            Assert.Equal(100 - 2.22, Saldo("920000005"), 9);
            // No detail row has a prefix that 819999999 starts with, so the call is refused.
            Assert.Equal(EnumGeral.OPERACAO_REALIZADA_COM_INSUCESO, chamada.RegistaChamada("admin", "admin", "920000005", "819999999", 60, Segunda));
        }
    }
}
