/*
 * Manages tariff plans: the header row in tblTarifarios and its price rows in tblTarifarioDetalhe.
 * Creating and changing a plan needs an administrator; both go through GravaTarifario, which
 * rewrites the header and replaces every detail row from a two-table DataSet (plan in the first
 * table, details in the second). The schema overload of ObterDetalheTarifario builds an empty
 * DataSet of that shape for callers to fill. Reads need any valid user, and Cartao uses
 * ObterTarifarios to check that a plan exists.
 */
using System;
using System.Data;
using System.Web;
using ModuloComum.TelecomunicacoesEnum;
using System.Text;
using System.Data.OleDb;

namespace Telecomunicacoes
{
    /// <summary>
    /// Internal implementation of ITarifario, created through Factory.CriaServicoTarifario and used
    /// directly by Cartao.
    /// </summary>
    class Tarifario:ITarifario
    {
        #region ITarifario Members

        //Cria o tarifário à base de dados
        EnumGeral ITarifario.CriarPlanoTarifario(string login, string password, DataSet DetalheTarifario)
        {
            Utilizador utilizador=new Utilizador();
            // Only the administrator type passes; a normal user gets UtilizadorNaoExiste just like
            // an unknown one.
            if (utilizador.ValidaUtilizador(login, password) == EnumGeral.tipoUtilizadorAdministrador)
            {
                if (DetalheTarifario != null && DetalheTarifario.Tables.Count > 0 && DetalheTarifario.Tables[0].Rows.Count > 0)
                {
                    //Prossegue na criação do tarifário
                    OleDbConnection conn = UtilBD.CreateOpenConnection();
                    try
                    {
                        // Inserts a header with only the type to get a codTarifario;
                        // GravaTarifario then writes the other fields and the details on the same
                        // connection.
                        int codTarifario = UtilBD.InsertAndGetID(conn, "insert into tblTarifarios(tipoTarifario) values(?)",
                            new object[] { "@tipoTarifario", OleDbType.WChar, DetalheTarifario.Tables[0].Rows[0]["tipoTarifario"] });
                        GravaTarifario(conn, codTarifario, DetalheTarifario);
                    }
                    finally
                    {
                        conn.Close();
                    }
                }
                else
                    return EnumGeral.ADataSetTarifarioNaoPodeEstarVazio;
            }
            else
                return EnumGeral.UtilizadorNaoExiste;

            return EnumGeral.OPERACAO_REALIZADA_COM_SUCESSO;
        }

        //Altera os dados referentes a um tarifário 
        EnumGeral ITarifario.AlterarPlanoTarifario(string login, string password, int codigoTarifario, DataSet DetalheTarifario)
        {
            Utilizador utilizador = new Utilizador();
            // Same administrator-only rule as creation.
            if (utilizador.ValidaUtilizador(login,password) == EnumGeral.tipoUtilizadorAdministrador)
            {
                DataSet ds;

                // The code is sent as a string to an Integer parameter; the provider converts it.
                object[] campos ={ "@codTarifario", OleDbType.Integer, codigoTarifario.ToString() };

                //Vê se o tarifário existe
                ds = UtilBD.ExecuteDataSet("select codTarifario from tblTarifarios where codTarifario=?", campos);
                // A missing plan returns ErroAlterarTarifario before any write.
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    //Prossegue com a alteração dos dados do tarifário
                    OleDbConnection conn = UtilBD.CreateOpenConnection();
                    try
                    {
                        // Replaces the whole plan, so the DataSet must carry every detail row to
                        // keep, not only the changed ones.
                        GravaTarifario(conn, codigoTarifario, DetalheTarifario);
                        return EnumGeral.OPERACAO_REALIZADA_COM_SUCESSO;
                    }
                    finally
                    {
                        conn.Close();
                    }
                }
                else
                    return EnumGeral.ErroAlterarTarifario;
            }
            else
                return EnumGeral.UtilizadorNaoExiste;
        }

        //Obtém os detalhes associados a um tarifário
        DataSet ITarifario.ObterDetalheTarifario(string login, string password, int codigoTarifario)
        {
            Utilizador utilizador = new Utilizador();
            EnumGeral user_autentication=utilizador.ValidaUtilizador(login,password);//Efectua a auntenticação do utilizador
            object[] campos ={ "@codTarifario", OleDbType.Integer, codigoTarifario.ToString() };

            // Any valid user, normal or administrator, may read plan details.
            if (user_autentication != EnumGeral.UtilizadorNaoExiste)
            {
                StringBuilder stSql = new StringBuilder();

                //Obtém os dados do tarifário e do detalhe do tarifário
                stSql.Append("select tblTarifarios.codTarifario,tblTarifarios.tipoTarifario,tblTarifarios.descricao,");
                stSql.Append("tblTarifarios.dataInicioTarifario,tblTarifarios.valorComissao,tarifarioSemana,indicativoRedeDestino,redeFixa,periodo,custo,horaInicio");
                // The inner join returns no rows for a plan that has no detail rows.
                stSql.Append(" from TblTarifarios inner join tbltarifarioDetalhe on tblTarifarioDetalhe.codtarifario=tblTarifarios.codTarifario");
                stSql.Append(" where tblTarifarios.codTarifario=?");

                return UtilBD.ExecuteDataSet(stSql.ToString(), campos);
            }
            else
                return null;
        }

        //Obtém as "estruturas" de tabelas dos campos associados a um tarifário
        DataSet ITarifario.ObterDetalheTarifario(string login, string password)
        {
            DataSet ds;
            DataSet dsTable = new DataSet();
            // top 1 * fetches just enough to learn every column; the row itself is not kept.
            ds = UtilBD.ExecuteDataSet("select top 1 * from tblTarifarios ;", null);
            ds.Tables[0].TableName = "Tarifario";
            // Clone copies the table's columns without its rows, giving an empty "Tarifario" table
            // that matches the layout GravaTarifario reads.
            dsTable.Tables.Add(ds.Tables[0].Clone());

            ds = UtilBD.ExecuteDataSet("select top 1 * from tblTarifarioDetalhe;", null);
            ds.Tables[0].TableName = "TarifarioDetalhe";
            // The second table, "TarifarioDetalhe", matches the detail table GravaTarifario reads
            // from Tables[1].
            dsTable.Tables.Add(ds.Tables[0].Clone());

            if (dsTable != null && dsTable.Tables.Count > 0)
            {
                dsTable.Tables[0].Rows.Clear();
                return dsTable;
            }
            else
                return null;
        }

        //Devolve os tarifários que foram criados
        DataSet ITarifario.ObterTarifarios(string login, string password)
        {
            Utilizador utilizador = new Utilizador();
            EnumGeral user_autentication=utilizador.ValidaUtilizador(login,password);//Efectua a auntenticação do utilizador 
            // Returns null only when the user is unknown, which ValidaTarifario in Cartao relies
            // on.
            if (user_autentication != EnumGeral.UtilizadorNaoExiste)
            {
                //Obtém os dados do tarifário
                return UtilBD.ExecuteDataSet("select codTarifario,tipoTarifario,descricao,dataInicioTarifario,valorComissao from TblTarifarios",null);
            }
            else
                return null;
        }

        #endregion

        //Grava o tarifário (primeira linha da primeira tabela) e substitui o seu detalhe pelas linhas da segunda tabela
        private static void GravaTarifario(OleDbConnection conn, int codTarifario, DataSet DetalheTarifario)
        {
            // Only the first row of the first table is read; the caller must supply tipoTarifario,
            // descricao, dataInicioTarifario and valorComissao.
            DataRow tarifario = DetalheTarifario.Tables[0].Rows[0];
            object[] campos ={ "@tipoTarifario", OleDbType.WChar, tarifario["tipoTarifario"], "@descricao", OleDbType.WChar, tarifario["descricao"],
                "@dataInicioTarifario", OleDbType.Date, tarifario["dataInicioTarifario"], "@valorComissao", OleDbType.Double, tarifario["valorComissao"],
                "@codTarifario", OleDbType.Integer, codTarifario };
            // On creation this fills in the fields that the header insert left empty; on change it
            // overwrites them.
            UtilBD.ExecuteUpdate(conn, "update tblTarifarios set tipoTarifario=?,descricao=?,dataInicioTarifario=?,valorComissao=? where codTarifario=?", campos);
            // Every existing detail row is deleted first, so the insert loop rebuilds the full
            // set.
            UtilBD.ExecuteUpdate(conn, "delete from tblTarifarioDetalhe where codTarifario=?", new object[] { "@codTarifario", OleDbType.Integer, codTarifario });
            // With only one table the old details are still deleted and nothing replaces them,
            // leaving the plan with no prices.
            if (DetalheTarifario.Tables.Count > 1)
                foreach (DataRow linha in DetalheTarifario.Tables[1].Rows)
                {
                    // Seven triples in the column order of the insert, with codTarifario forced to
                    // the plan being saved.
                    campos = new object[] { "@codTarifario", OleDbType.Integer, codTarifario, "@tarifarioSemana", OleDbType.Boolean, linha["tarifarioSemana"],
                        "@indicativoRedeDestino", OleDbType.WChar, linha["indicativoRedeDestino"], "@redeFixa", OleDbType.Boolean, linha["redeFixa"],
                        "@periodo", OleDbType.WChar, linha["periodo"], "@custo", OleDbType.Double, linha["custo"], "@horaInicio", OleDbType.Integer, linha["horaInicio"] };
                    UtilBD.ExecuteUpdate(conn, "insert into tblTarifarioDetalhe(codTarifario,tarifarioSemana,indicativoRedeDestino,redeFixa,periodo,custo,horaInicio) values(?,?,?,?,?,?,?)", campos);
                }
        }
    }
}
