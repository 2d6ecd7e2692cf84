using System;
using System.Data;
using ModuloComum.TelecomunicacoesEnum;
using System.Data.OleDb;

namespace Telecomunicacoes
{
    class Cartao:ICartao
    {
        #region ICartao Members

        public int CriaCartao(string login, string password, int numeroTelefoneAssociado, int codigoTarifarioAssociado)
        {
            Utilizador utilizador = new Utilizador();

            if ((int)utilizador.ValidaUtilizador(login, password) == (int)EnumGeral.UtilizadorNaoExiste)
                return -1;

            Tarifario tarifario = new Tarifario();

            return 0;

        }

        public int CriaCartao(string login, string password, int codigoCliente, int numeroTelefoneAssociado, string dataEmissao, float saldoActual, int codigoTarifarioAssociado)
        {
            return 0;
        }


        EnumGeral ICartao.CriaCartao(string login, string password, string numeroAssociado)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        EnumGeral ICartao.CriaCartao(string login, string password, string numeroAssociado, int codigoCliente)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        EnumGeral ICartao.CriaCartao(string login, string password, int codigoPlanoTarifario)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        EnumGeral ICartao.AssociaNumeroAoCartao(string login, string password, string numeroCartao, string numeroTelefone)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        string ICartao.ObterNumeroDeCartao(string login, string password, string numeroTelefone)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        EnumGeral ICartao.AlteraPlanoTarifario(string login, string password, string numeroTelefone, string numeroCartao, int codigoTarifa)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        EnumGeral ICartao.CancelarCartao(string login, string password, string numeroCartao, string numeroTelefone)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        EnumGeral ICartao.GerarFacturas(string login, string password, DateTime dataInicio, DateTime dataFim)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        EnumGeral ICartao.GerarFacturas(string login, string password, DateTime dataInicio, DateTime dataFim, string numeroTelefone)
        {
            throw new Exception("The method or operation is not implemented.");
        }


        #endregion

        public DataSet ObterDetalhesCartaoActivo(string numeroTelefone)
        {
            UtilBD utilBD=new UtilBD();
            object[] campos ={ "@numeroTelefoneAssociado", OleDbType.Integer, numeroTelefone };
            DataSet ds = new DataSet();

            ds = UtilBD.ExecuteDataSet("select tblCartoes.codCartao,tblCartoes.codCliente,tblCartoes.numeroTelefoneAssociado,tblCartoes.dataEmissao,tblCartoes.saldoActual,tblCartoes.cancelado,tblCartoes.tarifario,tblTarifarios.tipoTarifario,tblTarifarios.descricao,tblTarifarios.dataInicioTarifario,tblTarifarios.valorComissao " +
                          " from tblCartoes inner join tblTarifarios on tblCartoes.tarifario=tblTarifarios.codTarifario where numeroTelefoneAssociado=?", campos);
            if (ds != null && ds.Tables != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                //Retira as linhas indesejadas devidas aos cartões cancelados 
                Int32 i = 0;
                foreach (DataRow linha in ds.Tables[0].Rows)
                {
                    if (Convert.ToBoolean(linha["cancelado"]) == true)
                        ds.Tables[0].Rows[i].Delete();
                    i++;
                }
                ds.Tables[0].AcceptChanges();
                return ds;
            }
            else
                return null;
        }
    }
}
