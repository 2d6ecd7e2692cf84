using System;
using System.Globalization;

namespace ModuloComum
{
    public class UtilValidacao
    {
        public static bool ValidaNumeroTelefone(string numero)
        {
            // Trim is used only for the length check. A null argument throws here instead of
            // returning false.
            if(numero.Trim().Length != 9) return false;

            try
            {
                // Surrounding whitespace is accepted, a sign is not. Any nine digits fit in an
                // Int32, so only text that is not nine digits fails.
                Int32.Parse(numero, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite);
                return true;
            }
            catch(Exception e)
            {
                return false;
            }
        }

        public static bool ValidaNumeroContribuinte(string numero)
        {
            // A null argument throws here. Together with the Int32 parse, only values of 7 to 11
            // characters up to 2147483647 pass; anything larger overflows and returns false.
            if(numero.Length > 6)
            {
                try
                {
                    Convert.ToInt32(numero);
                    return true;
                }
                catch(Exception e)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        public static bool ValidaNumeroBI(string numero)
        {
            // The same rule as the taxpayer number applies, including the Int32 upper limit.
            if(numero.Length > 6)
            {
                try
                {
                    Convert.ToInt32(numero);
                    return true;
                }
                catch(Exception e)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
    }

    namespace TelecomunicacoesEnum
    {
        /// <summary>
        /// Negative codes signal failures and positive codes successes or states. The hundreds
        /// digit groups them: general, user, card, call, tariff.
        /// </summary>
        public enum EnumGeral
        {
            // Enums gerais da aplicação
            OPERACAO_REALIZADA_COM_SUCESSO = 1,
            OPERACAO_REALIZADA_COM_INSUCESO = -1,
            ERRO_BD_ABERTURA = -2,
            ERRO_BD_COMANDO = -3,
            ERRO_CONVERSAO_VALORES = -4,

            // Enums related ao utilizador
            UTILIZADOR_INVALIDO = -101,
            UTILIZADOR_PASSWORD_INVALIDA = -102,
            UTILIZADOR_AUTENTICACAO_SUCESSO = 101,
            UTILIZADOR_ADMINISTRADOR = 102,
            UTILIZADOR_SUPERVISOR = 103,
            UTILIZADOR_OPERADOR = 104,

            // Enums related ao cartão
            CARTAO_SEM_SALDO = -201,
            CARTAO_INACTIVO_FALTA_PAGAMENTO = -202,
            CARTAO_CANCELADO_FURTO = -203,
            CARTAO_INACTIVO_OUTROS = -204,
            CARTAO_INVALIDO = -205,
            CARTAO_ACTIVO = 201,
            CARTAO_ASSINATURA = 202,
            CARTAO_RECARREGAVEL = 203,

            // Nomes usados pelo módulo de telecomunicações
            UtilizadorNaoExiste = UTILIZADOR_INVALIDO,
            tipoUtilizadorAdministrador = UTILIZADOR_ADMINISTRADOR,
            TipoUtilizadorNormal = UTILIZADOR_AUTENTICACAO_SUCESSO,
            SemSaldoParaTarifario = CARTAO_SEM_SALDO,
            NumeroNaoTemCartaoAssociado = CARTAO_INVALIDO,
            HaCartaoMasNaoHaSaldoActual = CARTAO_ASSINATURA,

            // Enums related à chamada
            JaExisteUmaChamada = -301,
            ChamadaComHistorico = 301,

            // Enums related ao tarifário
            ADataSetTarifarioNaoPodeEstarVazio = -401,
            ErroAlterarTarifario = -402,
        }
    }
}
