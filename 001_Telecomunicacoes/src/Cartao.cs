/*
 * Manages the card rows in tblCartoes: creating cards, linking a phone number, switching the
 * tariff plan, cancelling, finding the non-cancelled card of a number, and starting invoice
 * generation. Each interface entry point checks the login before touching data, either through
 * Utilizador or through ValidaTarifario, since ObterTarifarios returns null for an unknown user.
 * Writes go through UtilBD on a connection that the helper opens and closes itself. A row with
 * cancelado=true counts as gone: updates filter on cancelado=false, and ObterDetalhesCartaoActivo
 * strips such rows, which Chamada relies on when it looks up a card by number.
 */
using System;
using System.Data;
using ModuloComum;
using ModuloComum.TelecomunicacoesEnum;
using System.Data.OleDb;

namespace Telecomunicacoes
{
    /// <summary>
    /// Internal implementation of ICartao; outside code reaches it through
    /// Factory.CriaServicoCartao.
    /// </summary>
    class Cartao:ICartao
    {
        #region ICartao Members

        /// <summary>
        /// Returns the new codCartao, or -1 when the user or the tariff plan is not valid; the card
        /// gets no client, today's date and a zero balance.
        /// </summary>
        public int CriaCartao(string login, string password, int numeroTelefoneAssociado, int codigoTarifarioAssociado)
        {
            Utilizador utilizador = new Utilizador();

            if (utilizador.ValidaUtilizador(login, password) == EnumGeral.UtilizadorNaoExiste)
                return -1;

            Tarifario tarifario = new Tarifario();
            // ValidaTarifario also returns a failure for an unknown user, so this check covers
            // both a missing plan and a bad login.
            if (ValidaTarifario(tarifario, login, password, codigoTarifarioAssociado) != EnumGeral.OPERACAO_REALIZADA_COM_SUCESSO)
                return -1;

            // codCliente is passed as null, so the card starts without a client;
            // Cliente.CriarCliente links one later.
            return InsereCartao(null, numeroTelefoneAssociado, DateTime.Today, 0, codigoTarifarioAssociado);

        }

        /// <summary>
        /// Has no separate ValidaUtilizador call: an unknown login makes ObterTarifarios return
        /// null, ValidaTarifario then reports UtilizadorNaoExiste, and the method returns -1.
        /// </summary>
        public int CriaCartao(string login, string password, int codigoCliente, int numeroTelefoneAssociado, string dataEmissao, float saldoActual, int codigoTarifarioAssociado)
        {
            if (ValidaTarifario(new Tarifario(), login, password, codigoTarifarioAssociado) != EnumGeral.OPERACAO_REALIZADA_COM_SUCESSO)
                return -1;
            // dataEmissao stays a string and is bound to an OleDbType.Date parameter, so the
            // provider converts it when the insert runs.
            return InsereCartao(codigoCliente, numeroTelefoneAssociado, dataEmissao, saldoActual, codigoTarifarioAssociado);
        }


        EnumGeral ICartao.CriaCartao(string login, string password, string numeroAssociado)
        {
            // Creates a card with only a number; RegistaCartao discards the new id, so the caller
            // gets a status and not the code.
            return RegistaCartao(login, password, numeroAssociado, null, null);
        }

        EnumGeral ICartao.CriaCartao(string login, string password, string numeroAssociado, int codigoCliente)
        {
            // Same as the number-only overload, but the card is also linked to codigoCliente at
            // insert time.
            return RegistaCartao(login, password, numeroAssociado, codigoCliente, null);
        }

        EnumGeral ICartao.CriaCartao(string login, string password, int codigoPlanoTarifario)
        {
            // The plan is checked before RegistaCartao, so a missing plan returns its status
            // without inserting anything.
            EnumGeral resultado = ValidaTarifario(new Tarifario(), login, password, codigoPlanoTarifario);
            if (resultado != EnumGeral.OPERACAO_REALIZADA_COM_SUCESSO)
                return resultado;
            return RegistaCartao(login, password, null, null, codigoPlanoTarifario);
        }

        EnumGeral ICartao.AssociaNumeroAoCartao(string login, string password, string numeroCartao, string numeroTelefone)
        {
            // The number format is checked before the user, so a bad number returns
            // ERRO_CONVERSAO_VALORES even when the login is wrong.
            if (!UtilValidacao.ValidaNumeroTelefone(numeroTelefone))
                return EnumGeral.ERRO_CONVERSAO_VALORES;
            // Triples are bound by position, so the number comes first to match the first ? in the
            // SET clause and the card code second to match the WHERE clause.
            object[] campos ={ "@numeroTelefoneAssociado", OleDbType.Integer, numeroTelefone, "@codCartao", OleDbType.Integer, numeroCartao };
            // Because of cancelado=false, a cancelled or unknown card updates no row and
            // AlteraCartao returns CARTAO_INVALIDO.
            return AlteraCartao(login, password, "update tblCartoes set numeroTelefoneAssociado=? where codCartao=? and cancelado=false", campos);
        }

        /// <summary>
        /// Returns codCartao of the first non-cancelled card for the number, as a string, or null
        /// when the login is wrong or no such card exists.
        /// </summary>
        string ICartao.ObterNumeroDeCartao(string login, string password, string numeroTelefone)
        {
            Utilizador utilizador = new Utilizador();
            if (utilizador.ValidaUtilizador(login, password) == EnumGeral.UtilizadorNaoExiste)
                return null;
            DataSet ds = ObterDetalhesCartaoActivo(numeroTelefone);
            // ObterDetalhesCartaoActivo returns null when no card matches at all, and an empty
            // table when every match was cancelled; both cases lead here.
            if (ds == null || ds.Tables[0].Rows.Count == 0)
                return null;
            return ds.Tables[0].Rows[0]["codCartao"].ToString();
        }

        EnumGeral ICartao.AlteraPlanoTarifario(string login, string password, string numeroTelefone, string numeroCartao, int codigoTarifa)
        {
            EnumGeral resultado = ValidaTarifario(new Tarifario(), login, password, codigoTarifa);
            if (resultado != EnumGeral.OPERACAO_REALIZADA_COM_SUCESSO)
                return resultado;
            // Parameter order follows the ? markers: new plan, then card code, then number. The
            // card and the number must match the same non-cancelled row.
            object[] campos ={ "@tarifario", OleDbType.Integer, codigoTarifa, "@codCartao", OleDbType.Integer, numeroCartao, "@numeroTelefoneAssociado", OleDbType.Integer, numeroTelefone };
            return AlteraCartao(login, password, "update tblCartoes set tarifario=? where codCartao=? and numeroTelefoneAssociado=? and cancelado=false", campos);
        }

        EnumGeral ICartao.CancelarCartao(string login, string password, string numeroCartao, string numeroTelefone)
        {
            object[] campos ={ "@codCartao", OleDbType.Integer, numeroCartao, "@numeroTelefoneAssociado", OleDbType.Integer, numeroTelefone };
            // The cancelado=false filter makes a second cancel of the same card update nothing, so
            // it returns CARTAO_INVALIDO and not success.
            return AlteraCartao(login, password, "update tblCartoes set cancelado=true where codCartao=? and numeroTelefoneAssociado=? and cancelado=false", campos);
        }

        //Gera as facturas do período de todos os cartões
        EnumGeral ICartao.GerarFacturas(string login, string password, DateTime dataInicio, DateTime dataFim)
        {
            Utilizador utilizador = new Utilizador();
            if (utilizador.ValidaUtilizador(login, password) == EnumGeral.UtilizadorNaoExiste)
                return EnumGeral.UtilizadorNaoExiste;
            Factura factura = new Factura();
            // Goes over every card, cancelled and prepaid ones included. Factura.Gerar filters
            // those out itself and returns 0, and the returned codes are not kept here.
            foreach (DataRow linha in UtilBD.ExecuteDataSet("select codCartao from tblCartoes").Tables[0].Rows)
                factura.Gerar((int)linha["codCartao"], dataInicio, dataFim);
            return EnumGeral.OPERACAO_REALIZADA_COM_SUCESSO;
        }

        //Gera a factura do período do cartão activo do número
        EnumGeral ICartao.GerarFacturas(string login, string password, DateTime dataInicio, DateTime dataFim, string numeroTelefone)
        {
            Utilizador utilizador = new Utilizador();
            if (utilizador.ValidaUtilizador(login, password) == EnumGeral.UtilizadorNaoExiste)
                return EnumGeral.UtilizadorNaoExiste;
            // Called through the interface because ObterNumeroDeCartao is an explicit
            // implementation; it checks the same login again.
            string codCartao = ((ICartao)this).ObterNumeroDeCartao(login, password, numeroTelefone);
            if (codCartao == null)
                return EnumGeral.CARTAO_INVALIDO;
            // The code comes back as a string, so it is converted to int for Factura.Gerar.
            new Factura().Gerar(Convert.ToInt32(codCartao), dataInicio, dataFim);
            return EnumGeral.OPERACAO_REALIZADA_COM_SUCESSO;
        }


        #endregion

        /// <summary>
        /// Has no login check. Returns null when the number matches no card, otherwise the joined
        /// card and tariff columns with cancelled rows removed, which can leave the table empty.
        /// </summary>
        public DataSet ObterDetalhesCartaoActivo(string numeroTelefone)
        {
            object[] campos ={ "@numeroTelefoneAssociado", OleDbType.Integer, numeroTelefone };
            DataSet ds;

            // The inner join leaves out any card whose tarifario has no row in tblTarifarios, for
            // example a card created without a plan.
            ds = UtilBD.ExecuteDataSet("select tblCartoes.codCartao,tblCartoes.codCliente,tblCartoes.numeroTelefoneAssociado,tblCartoes.dataEmissao,tblCartoes.saldoActual,tblCartoes.cancelado,tblCartoes.tarifario,tblTarifarios.tipoTarifario,tblTarifarios.descricao,tblTarifarios.dataInicioTarifario,tblTarifarios.valorComissao " +
                          " from tblCartoes inner join tblTarifarios on tblCartoes.tarifario=tblTarifarios.codTarifario where numeroTelefoneAssociado=?", campos);
            if (ds != null && ds.Tables != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                //Retira as linhas indesejadas devidas aos cartões cancelados 
                Int32 i = 0;
                // Delete only marks a row as deleted while the loop runs, so the index i keeps
                // matching the foreach position until AcceptChanges removes the marked rows.
                foreach (DataRow linha in ds.Tables[0].Rows)
                {
                    if (Convert.ToBoolean(linha["cancelado"]) == true)
                        ds.Tables[0].Rows[i].Delete();
                    i++;
                }
                // After AcceptChanges the deleted rows are gone, so callers can read Rows[0] as
                // the first non-cancelled card.
                ds.Tables[0].AcceptChanges();
                return ds;
            }
            else
                return null;
        }

        //Verifica o utilizador e a existência do tarifário
        private static EnumGeral ValidaTarifario(ITarifario tarifario, string login, string password, int codigoTarifario)
        {
            // ObterTarifarios returns null only for an unknown user, which is why a null here is
            // reported as UtilizadorNaoExiste.
            DataSet ds = tarifario.ObterTarifarios(login, password);
            if (ds == null)
                return EnumGeral.UtilizadorNaoExiste;
            // The int is written straight into the filter expression, for example 7 gives
            // "codTarifario=7". No match means the plan does not exist.
            if (ds.Tables[0].Select("codTarifario=" + codigoTarifario).Length == 0)
                return EnumGeral.OPERACAO_REALIZADA_COM_INSUCESO;
            return EnumGeral.OPERACAO_REALIZADA_COM_SUCESSO;
        }

        //Insere um cartão não cancelado e devolve o seu código
        private static int InsereCartao(object codigoCliente, object numeroTelefone, object dataEmissao, double saldoActual, object codigoTarifario)
        {
            // Five triples for five ? markers; cancelado is the literal false in the SQL and so
            // has no parameter.
            object[] campos ={ "@codCliente", OleDbType.Integer, codigoCliente, "@numeroTelefoneAssociado", OleDbType.Integer, numeroTelefone,
                "@dataEmissao", OleDbType.Date, dataEmissao, "@saldoActual", OleDbType.Double, saldoActual, "@tarifario", OleDbType.Integer, codigoTarifario };
            // The insert and the SELECT @@IDENTITY inside InsertAndGetID must run on this same
            // connection to read back the new card's code.
            OleDbConnection conn = UtilBD.CreateOpenConnection();
            try
            {
                return UtilBD.InsertAndGetID(conn, "insert into tblCartoes(codCliente,numeroTelefoneAssociado,dataEmissao,saldoActual,cancelado,tarifario) values(?,?,?,?,false,?)", campos);
            }
            finally
            {
                conn.Close();
            }
        }

        //Cria um cartão com o que é dado, com a data de hoje e saldo 0
        private static EnumGeral RegistaCartao(string login, string password, string numeroTelefone, object codigoCliente, object codigoTarifario)
        {
            Utilizador utilizador = new Utilizador();
            if (utilizador.ValidaUtilizador(login, password) == EnumGeral.UtilizadorNaoExiste)
                return EnumGeral.UtilizadorNaoExiste;
            // A null number means a card with no phone yet, so validation runs only when a number
            // is given.
            if (numeroTelefone != null && !UtilValidacao.ValidaNumeroTelefone(numeroTelefone))
                return EnumGeral.ERRO_CONVERSAO_VALORES;
            // The returned id is ignored. Any database error comes up as an exception, not as a
            // status.
            InsereCartao(codigoCliente, numeroTelefone, DateTime.Today, 0, codigoTarifario);
            return EnumGeral.OPERACAO_REALIZADA_COM_SUCESSO;
        }

        //Altera um cartão não cancelado (CARTAO_INVALIDO se não existir)
        private static EnumGeral AlteraCartao(string login, string password, string stSql, object[] campos)
        {
            Utilizador utilizador = new Utilizador();
            if (utilizador.ValidaUtilizador(login, password) == EnumGeral.UtilizadorNaoExiste)
                return EnumGeral.UtilizadorNaoExiste;
            OleDbConnection conn = UtilBD.CreateOpenConnection();
            try
            {
                // stSql and campos come from the caller and must list the triples in the order of
                // the ? markers.
                int linhas = UtilBD.ExecuteUpdate(conn, stSql, campos);
                // An update that matches no row counts as a missing or cancelled card, for example
                // a codCartao that was already cancelled.
                return linhas > 0 ? EnumGeral.OPERACAO_REALIZADA_COM_SUCESSO : EnumGeral.CARTAO_INVALIDO;
            }
            finally
            {
                conn.Close();
            }
        }
    }
}
