/*
 * Creates, changes and reads clients in tblClientes and produces their invoices. CriarCliente
 * checks the user, the taxpayer and ID numbers, every phone number, that the arrays have equal
 * length, and that each card exists and is not cancelled, all before it writes anything. It then
 * inserts the client and points each card at it with the phone number in the same position.
 * GerarFacturas hands each of the client's cards to Factura.Gerar and collects the resulting
 * invoice rows into one DataSet. The parameter triples for client fields are built by
 * CamposCliente, shared by insert and update.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Web;
using ModuloComum;
using ModuloComum.TelecomunicacoesEnum;


namespace Telecomunicacoes
{
    /// <summary>
    /// Internal implementation of ICliente, created through Factory.CriaServicoCliente.
    /// </summary>
    class Cliente:ICliente
    {
        #region ICliente Members

        EnumGeral ICliente.CriarCliente(string login, string password, string nome, string morada, string numeroContribuinte, string numeroBI, string numeroTelemovelAssociado, string numeroCartaoAssociado)
        {
            // Wraps the single number and card into one-element arrays so the array overload does
            // all the work.
            return ((ICliente)this).CriarCliente(login, password, nome, morada, numeroContribuinte, numeroBI, new string[] { numeroTelemovelAssociado }, new string[] { numeroCartaoAssociado });
        }

        //Cria o cliente e associa-lhe cada cartão com o número de telemóvel da mesma posição
        EnumGeral ICliente.CriarCliente(string login, string password, string nome, string morada, string numeroContribuinte, string numeroBI, string[] numeroTelemovelAssociado, string[] numeroCartaoAssociado)
        {
            Utilizador utilizador = new Utilizador();
            if (utilizador.ValidaUtilizador(login, password) == EnumGeral.UtilizadorNaoExiste)
                return EnumGeral.UtilizadorNaoExiste;
            // Array.TrueForAll returns true for an empty array, so with no phone numbers only the
            // two document numbers are checked.
            if (!UtilValidacao.ValidaNumeroContribuinte(numeroContribuinte) || !UtilValidacao.ValidaNumeroBI(numeroBI)
                || !Array.TrueForAll(numeroTelemovelAssociado, UtilValidacao.ValidaNumeroTelefone))
                return EnumGeral.ERRO_CONVERSAO_VALORES;
            // The two arrays are paired by index, so their lengths must match; for example two
            // numbers with one card is refused.
            if (numeroTelemovelAssociado.Length != numeroCartaoAssociado.Length)
                return EnumGeral.OPERACAO_REALIZADA_COM_INSUCESO;
            foreach (string numeroCartao in numeroCartaoAssociado)
            {
                object[] campos ={ "@codCartao", OleDbType.Integer, numeroCartao };
                // Every card is checked before any write, so a cancelled or unknown card returns
                // CARTAO_INVALIDO with nothing inserted.
                if (UtilBD.ExecuteDataSet("select codCartao from tblCartoes where codCartao=? and cancelado=false", campos).Tables[0].Rows.Count == 0)
                    return EnumGeral.CARTAO_INVALIDO;
            }

            OleDbConnection conn = UtilBD.CreateOpenConnection();
            try
            {
                // The insert and @@IDENTITY share conn, which yields the new codCliente for the
                // card updates.
                int codCliente = UtilBD.InsertAndGetID(conn, "insert into tblClientes(nome,morada,numeroContribuinte,numeroBI) values(?,?,?,?)", CamposCliente(nome, morada, numeroContribuinte, numeroBI));
                // Example: numbers {A, B} and cards {5, 9} link card 5 to number A and card 9 to
                // number B, both to the new client.
                for (int i = 0; i < numeroCartaoAssociado.Length; i++)
                {
                    object[] campos ={ "@codCliente", OleDbType.Integer, codCliente, "@numeroTelefoneAssociado", OleDbType.Integer, numeroTelemovelAssociado[i],
                        "@codCartao", OleDbType.Integer, numeroCartaoAssociado[i] };
                    // This update has no cancelado filter; the check before the insert already
                    // ensured each card was not cancelled.
                    UtilBD.ExecuteUpdate(conn, "update tblCartoes set codCliente=?,numeroTelefoneAssociado=? where codCartao=?", campos);
                }
                return EnumGeral.OPERACAO_REALIZADA_COM_SUCESSO;
            }
            finally
            {
                conn.Close();
            }
        }

        //Altera o cliente a partir da primeira linha da primeira tabela
        EnumGeral ICliente.AlteraCliente(string login, string password, int codigoCliente, DataSet detalhesCliente)
        {
            Utilizador utilizador = new Utilizador();
            if (utilizador.ValidaUtilizador(login, password) == EnumGeral.UtilizadorNaoExiste)
                return EnumGeral.UtilizadorNaoExiste;
            // Only the first row of the first table is used; the columns nome, morada,
            // numeroContribuinte and numeroBI must exist in it.
            DataRow cliente = detalhesCliente.Tables[0].Rows[0];
            if (!UtilValidacao.ValidaNumeroContribuinte(cliente["numeroContribuinte"].ToString()) || !UtilValidacao.ValidaNumeroBI(cliente["numeroBI"].ToString()))
                return EnumGeral.ERRO_CONVERSAO_VALORES;
            // The four field triples come first to match the SET clause, and codCliente is
            // appended last for the WHERE ?.
            object[] campos = CamposCliente(cliente["nome"], cliente["morada"], cliente["numeroContribuinte"], cliente["numeroBI"], "@codCliente", OleDbType.Integer, codigoCliente);
            OleDbConnection conn = UtilBD.CreateOpenConnection();
            try
            {
                int linhas = UtilBD.ExecuteUpdate(conn, "update tblClientes set nome=?,morada=?,numeroContribuinte=?,numeroBI=? where codCliente=?", campos);
                // An unknown codigoCliente updates no row and is reported as
                // OPERACAO_REALIZADA_COM_INSUCESO.
                return linhas > 0 ? EnumGeral.OPERACAO_REALIZADA_COM_SUCESSO : EnumGeral.OPERACAO_REALIZADA_COM_INSUCESO;
            }
            finally
            {
                conn.Close();
            }
        }

        DataSet ICliente.ObterCliente(string login, string password)
        {
            // An empty condition and null parameters select every client.
            return ObterClientes(login, password, "", null);
        }

        DataSet ICliente.ObterCliente(string login, string password, int codigoCliente)
        {
            // The condition starts with a space because it is appended directly after the table
            // name.
            return ObterClientes(login, password, " where codCliente=?", new object[] { "@codCliente", OleDbType.Integer, codigoCliente });
        }


        //Gera as facturas do período dos cartões do cliente e devolve-as
        DataSet ICliente.GerarFacturas(string login, string password, int codigoCliente, DateTime dataInicio, DateTime dataFim)
        {
            Utilizador utilizador = new Utilizador();
            if (utilizador.ValidaUtilizador(login, password) == EnumGeral.UtilizadorNaoExiste)
                return null;
            // Each card's invoice rows are appended to this DataSet under the table name
            // "Facturas"; with no cards no fill runs and it has no tables.
            DataSet facturas = new DataSet();
            Factura factura = new Factura();
            OleDbConnection conn = UtilBD.CreateOpenConnection();
            try
            {
                object[] campos ={ "@codCliente", OleDbType.Integer, codigoCliente };
                // The card list is read on its own connection through ExecuteDataSet, while conn
                // is used for the invoice reads.
                foreach (DataRow linha in UtilBD.ExecuteDataSet("select codCartao from tblCartoes where codCliente=?", campos).Tables[0].Rows)
                {
                    // Gerar returns 0 when a card has nothing to bill, and that code is then used
                    // in the lookup below.
                    campos = new object[] { "@codFactura", OleDbType.Integer, factura.Gerar((int)linha["codCartao"], dataInicio, dataFim) };
                    // FillDataSet adds to the same table on each pass, so the result holds the
                    // invoices of all the client's cards.
                    UtilBD.FillDataSet(conn, "select codFactura,codCartao,dataInicio,dataFim,valorTotal from tblFacturas where codFactura=?", campos, facturas, "Facturas");
                }
                return facturas;
            }
            finally
            {
                conn.Close();
            }
        }
        #endregion

        //Obtém os clientes (todos ou os da condição dada) se o utilizador for válido
        private static DataSet ObterClientes(string login, string password, string condicao, object[] campos)
        {
            Utilizador utilizador = new Utilizador();
            if (utilizador.ValidaUtilizador(login, password) == EnumGeral.UtilizadorNaoExiste)
                return null;
            // condicao is appended to the SQL as given, so callers pass only fixed text and put
            // the values in campos.
            return UtilBD.ExecuteDataSet("select codCliente,nome,morada,numeroContribuinte,numeroBI from tblClientes" + condicao, campos);
        }

        //Parâmetros dos dados do cliente, seguidos dos que forem dados
        private static object[] CamposCliente(object nome, object morada, object numeroContribuinte, object numeroBI, params object[] outros)
        {
            object[] campos ={ "@nome", OleDbType.WChar, nome, "@morada", OleDbType.WChar, morada,
                "@numeroContribuinte", OleDbType.WChar, numeroContribuinte, "@numeroBI", OleDbType.WChar, numeroBI };
            // Example: CamposCliente(n, m, c, b, "@codCliente", OleDbType.Integer, 3) gives the
            // four field triples followed by the codCliente triple, 15 items in all.
            return campos.Concat(outros).ToArray();
        }
    }
}
