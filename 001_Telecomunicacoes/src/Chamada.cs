/*
 * Records phone calls in tblComunicacoesEfectuadas and charges them. IniciaChamada checks the user
 * and the card of the origin number, refuses a prepaid ("R") card whose balance is not above zero,
 * and has RegistaInicioChamada insert an active row with a per-second price fixed at the start
 * instant. FinalizaChamada closes the active row for the number, works out the value from the
 * duration and the tariff price at the start, and subtracts it from the balance only for prepaid
 * cards. RegistaChamada chains the two calls for a call that is already over. Prices come from
 * ObterPrecoPorSegundo, which picks a tblTarifarioDetalhe row by destination prefix, day type and
 * hour.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using ModuloComum.TelecomunicacoesEnum;
using System.Data.OleDb;

namespace Telecomunicacoes
{
    /// <summary>
    /// Internal implementation of IChamada, created through Factory.CriaServicoChamada.
    /// </summary>
    class Chamada : IChamada
    {
        #region IChamada Members

        //Regista uma chamada já terminada, com a duração dada em segundos
        EnumGeral IChamada.RegistaChamada(string login, string password, string numeroInicio, string numeroDestino, int duracaoChamada, DateTime dataHoraInicio)
        {
            // Calls go through the interface because IniciaChamada and FinalizaChamada are
            // explicit implementations.
            IChamada chamada = this;
            EnumGeral resultado = chamada.IniciaChamada(login, password, numeroInicio, numeroDestino, dataHoraInicio);
            // Two statuses mean the start was recorded: ChamadaComHistorico for a prepaid card and
            // HaCartaoMasNaoHaSaldoActual for a postpaid one. Anything else stops here and is
            // returned.
            if (resultado != EnumGeral.ChamadaComHistorico && resultado != EnumGeral.HaCartaoMasNaoHaSaldoActual)
                return resultado;
            // The end instant is start plus duration, for example 10:00:00 plus 90 seconds gives
            // 10:01:30.
            return chamada.FinalizaChamada(login, password, numeroInicio, dataHoraInicio.AddSeconds(duracaoChamada));
        }

        //Regista o inicio da chamada
        EnumGeral IChamada.IniciaChamada(string login, string password, string numeroOrigem, string numeroDestino, DateTime dataHoraInicio)
        {
            DataSet ds;
            // Checks the login with its own count(*) query instead of Utilizador, so the user type
            // does not matter here.
            object[] campos ={ "@login", OleDbType.WChar, login, "@password", OleDbType.WChar, password };
            //Vê se o utilizador existe
            ds = UtilBD.ExecuteDataSet("select count(*) as contador from tblUtilizadores where login=? and password=?", campos);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                // A count of zero means the login/password pair is unknown.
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
                            // Only a positive balance is required, not one that covers the call; 0
                            // or below is refused.
                            if (saldo > 0)//Verifica se ainda há saldo
                                return RegistaInicioChamada(numeroOrigem, numeroDestino, dataHoraInicio, EnumGeral.ChamadaComHistorico);
                            else
                                return EnumGeral.SemSaldoParaTarifario;
                        }
                        else//Pós-Pago
                            return RegistaInicioChamada(numeroOrigem, numeroDestino, dataHoraInicio, EnumGeral.HaCartaoMasNaoHaSaldoActual);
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

        //Termina a chamada activa do número e desconta o seu valor no saldo dos cartões pré-pagos
        EnumGeral IChamada.FinalizaChamada(string login, string password, string numeroOrigem, DateTime dataHoraFim)
        {
            Utilizador utilizador = new Utilizador();
            if (utilizador.ValidaUtilizador(login, password) == EnumGeral.UtilizadorNaoExiste)
                return EnumGeral.UtilizadorNaoExiste;
            // Active calls are matched by the number stored on the call row, not through the card.
            object[] campos ={ "@numeroOrigem", OleDbType.WChar, numeroOrigem };
            DataSet ds = UtilBD.ExecuteDataSet("select codComunicacao,codCartao,numeroDestino,instanteInicio from tblComunicacoesEfectuadas where activa=true and numeroOrigem=?", campos);
            // No active call for the number means there is nothing to finish.
            if (ds.Tables[0].Rows.Count == 0)
                return EnumGeral.OPERACAO_REALIZADA_COM_INSUCESO;
            // The first active row is taken; RegistaInicioChamada refuses a second active call, so
            // normally there is only one.
            DataRow chamada = ds.Tables[0].Rows[0];
            // The value is computed before the row is closed. CalculaValorTotalChamada looks up
            // the rate again from the card's current plan at the start instant instead of reading
            // the precoPorSegundo stored on the row.
            double valor = CalculaValorTotalChamada(numeroOrigem, chamada["numeroDestino"].ToString(), (DateTime)chamada["instanteInicio"], dataHoraFim);

            OleDbConnection conn = UtilBD.CreateOpenConnection();
            try
            {
                campos = new object[] { "@instanteFim", OleDbType.Date, dataHoraFim, "@codComunicacao", OleDbType.Integer, chamada["codComunicacao"] };
                // Closing the row (activa=false) is what makes the call visible to Factura.Gerar,
                // which only bills finished calls.
                UtilBD.ExecuteUpdate(conn, "update tblComunicacoesEfectuadas set activa=false,instanteFim=? where codComunicacao=?", campos);
                // Only prepaid cards have their balance reduced; subscription cards are charged
                // through invoices.
                if (ObterTarifarioNumero(numeroOrigem) == EnumGeral.CARTAO_RECARREGAVEL)
                {
                    campos = new object[] { "@valor", OleDbType.Double, valor, "@codCartao", OleDbType.Integer, chamada["codCartao"] };
                    // The subtraction happens in SQL against the stored balance, for example 5.00
                    // minus 0.45 gives 4.55.
                    UtilBD.ExecuteUpdate(conn, "update tblCartoes set saldoActual=saldoActual-? where codCartao=?", campos);
                }
                return EnumGeral.OPERACAO_REALIZADA_COM_SUCESSO;
            }
            finally
            {
                conn.Close();
            }
        }

        #endregion

        //Procura o tarifário associado a um número
        private EnumGeral ObterTarifarioNumero(string numeroTelemovel)
        {
            // Reads the first non-cancelled card of the number; with no card the result is
            // CARTAO_INVALIDO.
            DataSet ds = new Cartao().ObterDetalhesCartaoActivo(numeroTelemovel);
            if (ds == null || ds.Tables[0].Rows.Count == 0)
                return EnumGeral.CARTAO_INVALIDO;
            // "R" marks a prepaid plan, the same code IniciaChamada tests; any other type counts
            // as a subscription.
            if (ds.Tables[0].Rows[0]["tipoTarifario"].ToString() == "R")
                return EnumGeral.CARTAO_RECARREGAVEL;
            return EnumGeral.CARTAO_ASSINATURA;
        }

        //Obtem o total de minutos que faltam de acordo com o saldo existente
        //Para tarifários pré-pagos
        private int ObterTempoRestante(string numeroTelemovel, string numeroDestino)
        {
            throw new Exception("O método obter Tarifário ainda não foi implementado.");
        }

        /// <summary>
        /// resultado is passed in by IniciaChamada and returned unchanged when the insert succeeds,
        /// so the caller learns whether the card was prepaid or postpaid.
        /// </summary>
        private EnumGeral RegistaInicioChamada(string numeroOrigem, string numeroDestino, DateTime InstanteInicio, EnumGeral resultado)
        {
            String stSql;

            //Obtem os dados do cartão para verificar se nos encontramos a falar de pós-pago ou pré-pago
            DataSet ds;
            // The number is bound as OleDbType.Char here, while the call table uses WChar for the
            // same value.
            object[] campos ={ "@numeroAssociado", OleDbType.Char, numeroOrigem };
            // Joins the card to its active calls, so any row at all means the number already has a
            // call in progress.
            stSql = "select tblCartoes.codCartao,tblCartoes.codCliente,tblCartoes.numeroTelefoneAssociado,tblCartoes.dataEmissao, ";
            stSql += "tblCartoes.saldoActual,tblCartoes.Cancelado,tblCartoes.tarifario,tblTarifarios.tipoTarifario ";
            stSql += " from tblCartoes inner join tblTarifarios on tblCartoes.tarifario=tbltarifarios.codTarifario inner ";
            stSql += "join tblComunicacoesEfectuadas on tblCartoes.codCartao=tblComunicacoesEfectuadas.codCartao ";
            stSql += "where tblComunicacoesEfectuadas.activa=true and tblCartoes.numeroTelefoneAssociado=?";


            ds = UtilBD.ExecuteDataSet(stSql, campos);
            // Only one active call per number is allowed; a second start returns
            // JaExisteUmaChamada and inserts nothing.
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                return EnumGeral.JaExisteUmaChamada;
            }
            //Nenhuma chamada está de momento a decorrer
            else
            {
                //O preço é o do período do tarifário do cartão no início da chamada
                DataRow cartao = new Cartao().ObterDetalhesCartaoActivo(numeroOrigem).Tables[0].Rows[0];
                // IniciaChamada has already found a non-cancelled card, which is why Rows[0] is
                // read without a check.
                double precoPorSegundo = ObterPrecoPorSegundo(cartao["tarifario"], numeroDestino, InstanteInicio);
                // -1 means no detail row matched the destination, so no call row is created.
                if (precoPorSegundo < 0)
                    return EnumGeral.OPERACAO_REALIZADA_COM_INSUCESO;
                stSql = "insert into tblComunicacoesEfectuadas(codCartao,codTarifario,activa,instanteInicio,numeroOrigem,numeroDestino,precoPorSegundo,tipoComunicacao) values(?,?,?,?,?,?,?,?)";
                // Eight triples in the same order as the eight ? markers; the per-second price is
                // stored so invoices use the rate that was in force when the call started.
                campos = new object[] { "@codCartao", OleDbType.Integer, cartao["codCartao"], "@codTarifario", OleDbType.Integer, cartao["tarifario"],
                    "@activa", OleDbType.Boolean, true, "@instanteInicio", OleDbType.Date, InstanteInicio, "@numeroOrigem", OleDbType.WChar, numeroOrigem,
                    "@numeroDestino", OleDbType.WChar, numeroDestino, "@precoPorSegundo", OleDbType.Double, precoPorSegundo, "@tipoComunicacao", OleDbType.WChar, "Chamada" };
                OleDbConnection conn = UtilBD.CreateOpenConnection();
                try
                {
                    // The connection is closed in finally even when the insert throws.
                    UtilBD.ExecuteUpdate(conn, stSql, campos);
                    return resultado;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Value is seconds times price, for example 90 seconds at 0.005 per second gives 0.45.
        /// TotalSeconds keeps any fraction of a second.
        /// </summary>
        private double CalculaValorTotalChamada(string numeroOrigem, string numeroDestino, DateTime instanteInicio, DateTime instanteFim)
        {
            DataSet ds = new Cartao().ObterDetalhesCartaoActivo(numeroOrigem);
            // Reads Rows[0] without a check, so it expects the number to still have a
            // non-cancelled card.
            return (instanteFim - instanteInicio).TotalSeconds * ObterPrecoPorSegundo(ds.Tables[0].Rows[0]["tarifario"], numeroDestino, instanteInicio);

        }

        //Obtém o preço por segundo no detalhe do tarifário: o indicativo mais longo com que começa o destino, o dia
        //(semana ou fim de semana) e o último período começado à hora do instante (-1 se não houver)
        private double ObterPrecoPorSegundo(object codTarifario, string numeroDestino, DateTime instante)
        {
            // Saturday and Sunday select the weekend rows (tarifarioSemana=false), every other day
            // the weekday rows.
            bool semana = instante.DayOfWeek != DayOfWeek.Saturday && instante.DayOfWeek != DayOfWeek.Sunday;
            object[] campos ={ "@codTarifario", OleDbType.Integer, codTarifario, "@tarifarioSemana", OleDbType.Boolean, semana };
            DataSet ds = UtilBD.ExecuteDataSet("select indicativoRedeDestino,custo,horaInicio from tblTarifarioDetalhe where codTarifario=? and tarifarioSemana=?", campos);
            // Example: destination 912345678 with prefixes 9 and 91 picks 91. If that prefix has
            // periods starting at 8 and 20, a call at 21:15 takes 20, since both are at or before
            // hour 21, while a call at 07:00 has none started, falls back to the latest, and also
            // takes 20.
            DataRow linha = ds.Tables[0].Rows.Cast<DataRow>()
                .Where(l => numeroDestino.StartsWith(l["indicativoRedeDestino"].ToString()))
                .OrderByDescending(l => l["indicativoRedeDestino"].ToString().Length)
                .ThenByDescending(l => (int)l["horaInicio"] <= instante.Hour)
                .ThenByDescending(l => (int)l["horaInicio"])
                .FirstOrDefault();
            // custo is divided by 60 to give the per-second price, for example 0.30 gives 0.005.
            return linha == null ? -1 : (double)linha["custo"] / 60;
        }
    }

}
