/*
 * Declares the tariff plan contract. Plan details are passed in and returned as a DataSet, and
 * every operation takes login and password first.
 */
using System.Data;

using ModuloComum.TelecomunicacoesEnum;

namespace Telecomunicacoes
{
    public interface ITarifario
    {
        // Operações

        EnumGeral CriarPlanoTarifario(string login, string password, DataSet DetalheTarifario);

        EnumGeral AlterarPlanoTarifario(string login, string password, int codigoTarifario, DataSet DetalheTarifario);

        DataSet ObterDetalheTarifario(string login, string password, int codigoTarifario);

        /// <summary>
        /// Same as the overload above but takes no plan code.
        /// </summary>
        DataSet ObterDetalheTarifario(string login, string password);

        DataSet ObterTarifarios(string login, string password);
    }
}
