using System.Web;
using ModuloComum.TelecomunicacoesEnum;
using System.Data.OleDb;

namespace Telecomunicacoes
{
    class Factura
    {
        public Factura()
        {
        }
    }
}
