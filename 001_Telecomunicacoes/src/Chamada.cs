using System;
using System.Data;
using System.Web;
using ModuloComum.TelecomunicacoesEnum;
using System.Data.OleDb;

namespace Telecomunicacoes
{
    class Chamada : IChamada
    {
        #region IChamada Members

        EnumGeral IChamada.RegistaChamada(string login, string password, string numeroInicio, string numeroDestino, int duracaoChamada, DateTime dataHoraInicio)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        //Regista o inicio da chamada
        EnumGeral IChamada.IniciaChamada(string login, string password, string numeroOrigem, string numeroDestino, DateTime dataHoraInicio)
        {
            DataSet ds = new DataSet();
            object[] campos ={ "@login", OleDbType.WChar, login, "@password", OleDbType.WChar, password };
            //Vê se o utilizador existe
            ds = UtilBD.ExecuteDataSet("select count(*) as contador from tblUtilizadores where login=? and password=?", campos);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                if (Convert.ToInt32(ds.Tables[0].Rows[0][0].ToString()) > 0)
                {
                    Cartao cartao = new Cartao();

                    //Vê se o número tem cartão
                    ds = cartao.ObterDetalhesCartaoActivo(numeroOrigem);
                    if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                    {
                        //Opta pela informação que diz o tipo de tarifário do número em causa
                        if (ds.Tables[0].Rows[0]["tipoTarifario"].ToString() == "R")//Pré-Pago
                        {
                            //Opta pelo saldo actual do número
                            double saldo = Convert.ToDouble(ds.Tables[0].Rows[0]["saldoActual"].ToString());
                            if (saldo > 0)//Verifica se ainda há saldo
                                return EnumGeral.ChamadaComHistorico;
                            else
                                return EnumGeral.SemSaldoParaTarifario;
                        }
                        else//Pós-Pago
                            return EnumGeral.HaCartaoMasNaoHaSaldoActual;
                    }
                    else
                        return EnumGeral.NumeroNaoTemCartaoAssociado;
                }
                else
                    return EnumGeral.UtilizadorNaoExiste;
            }
            else
                return EnumGeral.UtilizadorNaoExiste;
        }

        EnumGeral IChamada.FinalizaChamada(string login, string password, string numeroOrigem, DateTime dataHoraFim)
        {
            throw new Exception("O método FinalizaChamada não está implementado.");
        }

        #endregion

        //Procura o tarifário associado a um número
        private EnumGeral ObterTarifarioNumero(string numeroTelemovel)
        {
            throw new Exception("O método obter Tarifário ainda não foi implementado.");
        }

        //Obtem o total de minutos que faltam de acordo com o saldo existente
        //Para tarifários pré-pagos
        private int ObterTempoRestante(string numeroTelemovel, string numeroDestino)
        {
            throw new Exception("O método obter Tarifário ainda não foi implementado.");
        }

        private EnumGeral RegistaInicioChamada(string numeroOrigem, string numeroDestino, DateTime InstanteInicio)
        {
            String stSql;

            //Obtem os dados do cartão para verificar se nos encontramos a falar de pós-pago ou pré-pago
            DataSet ds = new DataSet();
            object[] campos ={ "@numeroAssociado", OleDbType.Char, numeroOrigem };
            stSql = "";
            stSql = "select tblCartoes.codCartao,tblCartoes.codCliente,tblCartoes.numeroTelefoneAssociado,tblCartoes.dataEmissao ";
            stSql += "tblCartoes.saldoActual,tblCartoes.Cancelado,tblCartoes.tarifario,tblTarifarios.tipoTarifario ";
            stSql += " from tblCartoes inner join tblTarifarios on tblCartoes.tarifario=tbltarifarios.codTarifario inner ";
            stSql += "join tblComunicacoesEfectuadas on tblCartoes.codCartao=tblComunicacoesEfectuadas.codCartao ";
            stSql += "where tblComunicacoesEfecuadas.activa=true and tblCartoes.numeroAssociado=?";


            ds = UtilBD.ExecuteDataSet(stSql, campos);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                return EnumGeral.JaExisteUmaChamada;
            }
            //Nenhuma chamada está de momento a decorrer
            else
            {
                stSql = "insert into tblTelecomunicacoesEfectuadas(codTarifario,activo,instanteInicio,instanteFim,numeroOrigem,numeroDestino,precoPorSegundotipoComunicacao) values(..)";
                stSql += "tblCartoes.saldoActual,tblCartoes.Cancelado,tblCartoes.tarifario,tblTarifarios.tipoTarifario ";
                stSql += " from tblCartoes inner join tblTarifarios on tblCartoes.tarifario=tbltarifarios.codTarifario inner ";
                stSql += "join tblComunicacoesEfectuadas on tblCartoes.codCartao=tblComunicacoesEfectuadas.codCartao ";
                stSql += "where tblComunicacoesEfecuadas.activa=true and tblCartoes.numeroAssociado=?";
                return EnumGeral.JaExisteUmaChamada;
            }
        }

        private double CalculaValorTotalChamada(string numeroOrigem, string numeroDestino, DateTime instanteInicio, DateTime instanteFim)
        {
            return -1;

        }
    }

}
