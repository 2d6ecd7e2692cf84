/*
 * Declares client operations: creating clients, changing them, reading one client or a list, and
 * producing invoices for a client over a date range. Every member takes login and password first.
 */
using System;
using System.Data;

using ModuloComum.TelecomunicacoesEnum;

namespace Telecomunicacoes
{
    public interface ICliente
    {
        EnumGeral CriarCliente(string login, string password, string nome, string morada, string numeroContribuinte,
               string numeroBI, string numeroTelemovelAssociado, string numeroCartaoAssociado);

        /// <summary>
        /// Takes arrays, so a new client can be given several phone numbers and card numbers in one
        /// call.
        /// </summary>
        EnumGeral CriarCliente(string login, string password, string nome, string morada, string numeroContribuinte,
                string numeroBI, string[] numeroTelemovelAssociado, string[] numeroCartaoAssociado);

        /// <summary>
        /// The changed client fields are passed as a DataSet.
        /// </summary>
        EnumGeral AlteraCliente(string login, string password, int codigoCliente, DataSet detalhesCliente);

        /// <summary>
        /// Unlike the overload below, this one takes no client code.
        /// </summary>
        DataSet ObterCliente(string login, string password);

        DataSet ObterCliente(string login, string password, int codigoCliente);

        DataSet GerarFacturas(string login, string password, int codigoCliente, DateTime dataInicio, DateTime dataFim);
    }
}
