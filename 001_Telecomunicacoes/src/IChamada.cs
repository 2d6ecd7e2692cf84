/*
 * Declares call operations. A call is either recorded in one step with its duration, or opened
 * with IniciaChamada and closed later by FinalizaChamada, which is given only the origin number
 * and end time.
 */
using System;

using ModuloComum.TelecomunicacoesEnum;

namespace Telecomunicacoes
{
    public interface IChamada
    {
        EnumGeral RegistaChamada(string login, string password, string numeroInicio, string numeroDestino,
               int duracaoChamada, DateTime dataHoraInicio);

        EnumGeral IniciaChamada(string login, string password, string numeroOrigem, string numeroDestino, DateTime dataHoraInicio);

        EnumGeral FinalizaChamada(string login, string password, string numeroOrigem, DateTime dataHoraFim);
    }
}
