/*
 * Declares the card contract: issuing cards, linking a phone number to a card, looking up a card
 * number, changing its tariff plan, cancelling it, producing invoices over a date range and
 * reading the active card's details. Every member except ObterDetalhesCartaoActivo takes login and
 * password first.
 */
using System;
using System.Data;

using ModuloComum.TelecomunicacoesEnum;

namespace Telecomunicacoes
{
    public interface ICartao
    {
        // Operações

        int CriaCartao(string login, string password, int numeroTelefoneAssociado, int codigoTarifarioAssociado);

        /// <summary>
        /// The issue date is passed as a string and the starting balance as a float.
        /// </summary>
        int CriaCartao(string login, string password, int codigoCliente, int numeroTelefoneAssociado, string dataEmissao, float saldoActual, int codigoTarifarioAssociado);

        EnumGeral CriaCartao(string login, string password, string numeroAssociado);

        EnumGeral CriaCartao(string login, string password, string numeroAssociado, int codigoCliente);

        EnumGeral CriaCartao(string login, string password, int codigoPlanoTarifario);

        EnumGeral AssociaNumeroAoCartao(string login, string password, string numeroCartao, string numeroTelefone);

        string ObterNumeroDeCartao(string login, string password, string numeroTelefone);

        EnumGeral AlteraPlanoTarifario(string login, string password, string numeroTelefone, string numeroCartao, int codigoTarifa);

        EnumGeral CancelarCartao(string login, string password, string numeroCartao, string numeroTelefone);

        EnumGeral GerarFacturas(string login, string password, DateTime dataInicio, DateTime dataFim);

        EnumGeral GerarFacturas(string login, string password, DateTime dataInicio, DateTime dataFim, string numeroTelefone);

        /// <summary>
        /// This is the only member here without login and password.
        /// </summary>
        DataSet ObterDetalhesCartaoActivo(string numeroTelefone);
    }
}
