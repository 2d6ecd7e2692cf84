using System;
using System.Data;
using System.Web;
using ModuloComum.TelecomunicacoesEnum;


namespace Telecomunicacoes
{
    class Cliente:ICliente
    {
        #region ICliente Members

        EnumGeral ICliente.CriarCliente(string login, string password, string nome, string morada, string numeroContribuinte, string numeroBI, string numeroTelemovelAssociado, string numeroCartaoAssociado)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        EnumGeral ICliente.CriarCliente(string login, string password, string nome, string morada, string numeroContribuinte, string numeroBI, string[] numeroTelemovelAssociado, string[] numeroCartaoAssociado)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        EnumGeral ICliente.AlteraCliente(string login, string password, int codigoCliente, DataSet detalhesCliente)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        DataSet ICliente.ObterCliente(string login, string password)
        {
            UtilBD utilBD = new UtilBD();
            
            throw new Exception("The method or operation is not implemented.");
        }

        DataSet ICliente.ObterCliente(string login, string password, int codigoCliente)
        {
            throw new Exception("The method or operation is not implemented.");
        }


        DataSet ICliente.GerarFacturas(string login, string password, int codigoCliente, DateTime dataInicio, DateTime dataFim)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        #endregion
    }
}
