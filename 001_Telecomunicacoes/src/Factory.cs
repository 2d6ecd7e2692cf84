/*
 * Builds the service objects for the internal classes, so callers only deal with the public
 * interfaces and each call returns a new instance.
 */
using System.Web;
using ModuloComum.TelecomunicacoesEnum;
using System.Data.OleDb;

namespace Telecomunicacoes
{
   /// <summary>
   /// The private constructor and sealed keyword leave the static methods as the only members
   /// callers can use.
   /// </summary>
   public sealed  class Factory
    {
       private Factory() { }

        public static IUtilizador CriaServicoUtilizador()
        {
            return new Utilizador();
        }

        public static ICartao CriaServicoCartao()
        {
            return new Cartao();
        }

        public static IChamada CriaServicoChamada()
        {
            return new Chamada();
        }
        public static ICliente CriaServicoCliente()
        {
            return new Cliente();
        }

        public static ITarifario CriaServicoTarifario()
        {
            return new Tarifario();
        }



       
        
    }
}
