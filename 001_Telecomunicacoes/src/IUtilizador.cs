/*
 * Declares user operations: checking a login and password, and getting another login's name.
 */
using ModuloComum.TelecomunicacoesEnum;

namespace Telecomunicacoes
{
    public interface IUtilizador
    {
        // Operações

        EnumGeral ValidaUtilizador(string login, string password);

        string ObterNome(string login, string password, string loginAPesquisar);
    }
}
