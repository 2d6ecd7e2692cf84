/*
 * Wraps OleDb access to the Jet database named in the application settings. Statements use
 * positional ? markers, and parameters arrive as flat object arrays of triples (name, OleDbType,
 * value) that HandleObjectParameters turns into OleDbParameters. Overloads that take a string open
 * and close their own connection, while those that take a connection or a transaction use it as it
 * is, so callers that need SELECT @@IDENTITY after an insert keep one connection open for both.
 * The rest of the project calls these static members directly.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.OleDb;
using System.Web;
using ModuloComum.TelecomunicacoesEnum;


namespace Telecomunicacoes
{
    class UtilBD
    {
        public UtilBD() {

        }
        // ligação por defeito, o caminho da base de dados vem da configuração (CaminhoBDPorDefeito)....
        public static string DEFAULT_CONN =
        "Provider=Microsoft.Jet.OLEDB.4.0;User ID=;Password=;Mode=Share Deny None;Data Source=";
        
        /// <summary>
        /// Builds the full connection string on every read from the CaminhoBDPorDefeito setting
        /// appended to DEFAULT_CONN; a missing or empty setting throws.
        /// </summary>
        public static string CONN
        {
            get
            {
                // vai buscar o caminho para efectuar a ligacao à Base de Dados
                string pathBd = ConfigurationSettings.AppSettings["CaminhoBDPorDefeito"];
                if (pathBd == null || pathBd.Length == 0)
                    throw new ApplicationException(
                        "Falta configurar o caminho para a Base de Dados da Aplicação");
                return DEFAULT_CONN + pathBd;
            }
        }

        // cria uma ligação à Base de Dados.....
        public static OleDbConnection CreateOpenConnection()
        {

            try
            {
                OleDbConnection conn = new OleDbConnection();
                conn.ConnectionString = CONN;
                conn.Open();
                return conn;
            }
            catch (Exception ex)
            {
                // Any failure to open is rethrown as a plain Exception with a fixed message.
                throw new Exception("Ocorreu uma excepção ao abrir a ligação à base de dados");
            }
        }

        // cria uma ligação à Base de Dados.....
        private static OleDbConnection CreateOpenConnection(string strConnection)
        {
            // Same as the public version but takes a full connection string, used by the
            // string-based overloads.
            try
            {
                OleDbConnection conn = new OleDbConnection();
                conn.ConnectionString = strConnection;
                conn.Open();
                return conn;
            }
            catch (Exception ex)
            {
                throw new Exception("Ocorreu uma excepção ao abrir a ligação à base de dados");
            }
        }
        #region ExecuteDataSet
        /// <summary>
        /// Opens a connection for one query and closes it in finally even if the fill throws.
        /// </summary>
        public static DataSet ExecuteDataSet(String select)
        {
            OleDbConnection conn = CreateOpenConnection();
            try
            {
                DataSet ds = ExecuteDataSet(conn, select, null, null, null);
                return ds;
            }
            finally
            {
                conn.Close();
            }
        }

        public static DataSet ExecuteDataSet(String select, object[] parms)
        {
            OleDbConnection conn = CreateOpenConnection();
            try
            {
                DataSet ds = ExecuteDataSet(conn, select, parms, null, null);
                return ds;
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Here the first string is a connection string, not SQL.
        /// </summary>
        public static DataSet ExecuteDataSet(String conn, String select, object[] parms)
        {
            OleDbConnection cn = CreateOpenConnection(conn);
            try
            {
                DataSet ds = ExecuteDataSet(cn, select, parms, null, null);
                return ds;
            }
            finally
            {
                cn.Close();
            }
        }

        public static DataSet ExecuteDataSet(OleDbConnection conn, String select)
        {
            return ExecuteDataSet(conn, select, null, null, null);
        }

        public static DataSet ExecuteDataSet(OleDbTransaction tx, String select)
        {
            return ExecuteDataSet(tx.Connection, select, null, tx, null);
        }

        public static DataSet ExecuteDataSet(OleDbConnection conn, String select, String tableName)
        {
            return ExecuteDataSet(conn, select, null, null, tableName);
        }

        public static DataSet ExecuteDataSet(OleDbTransaction tx, String select, String tableName)
        {
            return ExecuteDataSet(tx.Connection, select, null, tx, tableName);
        }

        public static DataSet ExecuteDataSet(OleDbTransaction tx, String select, object[] parms, String tableName)
        {
            return ExecuteDataSet(tx.Connection, select, parms, tx, tableName);
        }

        /// <summary>
        /// The core fill every ExecuteDataSet overload ends in: with no table name the result table
        /// takes the adapter's default name.
        /// </summary>
        public static DataSet ExecuteDataSet(OleDbConnection conn, String select, object[] parms, OleDbTransaction tx, String tableName)
        {
            DataSet ds = new DataSet();
            OleDbDataAdapter da = new OleDbDataAdapter(select, conn);
            // A null transaction leaves the command outside any transaction.
            da.SelectCommand.Transaction = tx;
            HandleObjectParameters(da.SelectCommand, parms);
            if (tableName != null)
                da.Fill(ds, tableName);
            else
                da.Fill(ds);
            return ds;
        }
        /// <summary>
        /// Fills into a DataSet the caller supplies, so repeated calls with the same table name add
        /// rows to the same table.
        /// </summary>
        public static void FillDataSet(OleDbConnection conn, String select, DataSet ds, String tableName)
        {
            FillDataSet(conn, select, null, null, ds, tableName);
        }
        public static void FillDataSet(OleDbTransaction tx, String select, DataSet ds, String tableName)
        {
            FillDataSet(tx.Connection, select, null, tx, ds, tableName);
        }
        public static void FillDataSet(OleDbTransaction tx, String select, object[] parms, DataSet ds, String tableName)
        {
            FillDataSet(tx.Connection, select, parms, tx, ds, tableName);
        }
        public static void FillDataSet(OleDbConnection conn, String select, object[] parms, DataSet ds, String tableName)
        {
            FillDataSet(conn, select, parms, null, ds, tableName);
        }
        public static void FillDataSet(OleDbConnection conn, String select, object[] parms, OleDbTransaction tx, DataSet ds, String tableName)
        {
            OleDbDataAdapter da = new OleDbDataAdapter(select, conn);
            da.SelectCommand.Transaction = tx;
            HandleObjectParameters(da.SelectCommand, parms);
            da.Fill(ds, tableName);
        }
        #endregion

        #region ExecuteScalar
        /// <summary>
        /// Uses the configured connection string and opens a fresh connection for the one value.
        /// </summary>
        public static Object ExecuteScalar(String select)
        {
            return ExecuteScalar(CONN, select);
        }

        public static Object ExecuteScalar(String conn, String select)
        {
            OleDbConnection cn = CreateOpenConnection(conn);
            try
            {
                Object result = ExecuteScalar(cn, select);
                return result;
            }
            finally
            {
                cn.Close();
            }
        }

        public static Object ExecuteScalar(OleDbConnection conn, String select)
        {
            OleDbCommand cmd = new OleDbCommand(select, conn);
            // ExecuteScalar returns the first column of the first row.
            return cmd.ExecuteScalar();
        }

        public static Object ExecuteScalar(OleDbTransaction tx, String select)
        {
            OleDbCommand cmd = new OleDbCommand(select, tx.Connection);
            cmd.Transaction = tx;
            return cmd.ExecuteScalar();
        }



        #endregion

        #region ExecuteUpdate

        public static int ExecuteUpdate(String conn, String cmd)
        {
            OleDbConnection cn = CreateOpenConnection(conn);
            try
            {
                int result = ExecuteUpdate(cn, cmd);
                return result;
            }
            finally
            {
                cn.Close();
            }
        }
        public static int ExecuteUpdate(OleDbConnection conn, String cmdText)
        {
            OleDbCommand cmd = new OleDbCommand(cmdText, conn);
            return cmd.ExecuteNonQuery();
        }
        public static int ExecuteUpdate(OleDbConnection conn, OleDbCommand cmd)
        {
            return cmd.ExecuteNonQuery();
        }
        public static int ExecuteUpdate(OleDbTransaction tx, String cmdText)
        {
            OleDbCommand cmd = new OleDbCommand(cmdText, tx.Connection);
            cmd.Transaction = tx;
            return cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Each parameter is cloned because an OleDbParameter can belong to only one command's
        /// collection at a time, and parms already belongs to another.
        /// </summary>
        public static int ExecuteUpdate(OleDbTransaction tx, String cmdText, OleDbParameterCollection parms)
        {
            OleDbCommand cmd = new OleDbCommand(cmdText, tx.Connection);
            cmd.Transaction = tx;
            foreach(OleDbParameter par in parms)
                  cmd.Parameters.Add((OleDbParameter)((ICloneable)par).Clone());
            return cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Returns the number of rows affected, which callers such as AlteraCartao use to tell a
        /// missing row from a success.
        /// </summary>
        public static int ExecuteUpdate(OleDbConnection conn, String cmdText, object[] parms)
        {
            OleDbCommand cmd = new OleDbCommand(cmdText, conn);
            HandleObjectParameters(cmd, parms);
            return cmd.ExecuteNonQuery();
        }

        public static int ExecuteUpdate(OleDbTransaction tx, String cmdText, object[] parms)
        {
            OleDbCommand cmd = new OleDbCommand(cmdText, tx.Connection);
            cmd.Transaction = tx;
            HandleObjectParameters(cmd, parms);
            return cmd.ExecuteNonQuery();
        }

        public static int ExecuteUpdate(OleDbTransaction tx, OleDbCommand cmd)
        {
            cmd.Transaction = tx;
            return cmd.ExecuteNonQuery();
        }
        #endregion

        #region InsertAndGetID
        public static int InsertAndGetID(String conn, String cmd)
        {
            OleDbConnection cn = CreateOpenConnection(conn);
            try
            {
                int result = InsertAndGetID(cn, cmd);
                return result;
            }
            finally
            {
                cn.Close();
            }
        }
        public static int InsertAndGetID(OleDbConnection conn, String cmdText)
        {
            return InsertAndGetID(conn, cmdText, null, null);
        }
        public static int InsertAndGetID(OleDbTransaction tx, String cmdText)
        {
            return InsertAndGetID(tx.Connection, cmdText, null, tx);
        }

        public static int InsertAndGetID(OleDbTransaction tx, String cmdText, object[] parms)
        {
            return InsertAndGetID(tx.Connection, cmdText, parms, tx);
        }

        public static int InsertAndGetID(OleDbConnection conn, String cmdText, object[] parms)
        {
            return InsertAndGetID(conn, cmdText, parms, null);
        }
        public static int InsertAndGetID(OleDbConnection conn, String cmdText, object[] parms, OleDbTransaction tx)
        {
            OleDbCommand cmd = new OleDbCommand(cmdText, conn);
            cmd.Transaction = tx;
            HandleObjectParameters(cmd, parms);
            cmd.ExecuteNonQuery();
            OleDbCommand idcmd = new OleDbCommand("SELECT @@IDENTITY", conn);
            idcmd.Transaction = tx;
            // The identity is unboxed straight to int.
            return (int)idcmd.ExecuteScalar();
        }
        #endregion

        private static void HandleObjectParameters(OleDbCommand cmd, object[] parms)
        {
            // A null array means a statement without parameters.
            if (parms == null)
                return;
            try
            {
                for (int i = 0; i < parms.Length; i += 3)
                {
                    // A length that is not a multiple of three or a slot of the wrong type throws
                    // here, and is rethrown as ArgumentException for parms.
                    OleDbParameter par = cmd.Parameters.Add((string)parms[i], (OleDbType)parms[i + 1]);
                    par.Value = parms[i + 2];
                }
            }
            catch
            {
                throw new ArgumentException("invalid content", "parms");
            }
        }

        //Valida a existencia do utilizador de acordo com o tipo de conexão a poder desconectar.
        public static EnumGeral ValidateUser(OleDbConnection conn, OleDbTransaction tx, string user, string pass)
        {
            EnumGeral ReturnDados = EnumGeral.SemSaldoParaTarifario;
            OleDbCommand command = null;
            try
            {
                // Queries the Users table with two positional parameters on the given connection
                // and transaction.
                command = new OleDbCommand("Select * from Users Where [User]=? and Pass=?", conn);
                command.Parameters.AddWithValue("user", user);
                command.Parameters.AddWithValue("Pass", pass);
                command.Transaction = tx;

                OleDbDataReader reader = command.ExecuteReader();
                // Returns UtilizadorNaoExiste when no row matches the pair.
                if (reader.HasRows)
                    ReturnDados = EnumGeral.SemSaldoParaTarifario;
                else
                    ReturnDados = EnumGeral.UtilizadorNaoExiste;
                reader.Close();
            }
            catch (OleDbException Exep)
            {
                ReturnDados = EnumGeral.SemSaldoParaTarifario;
                // OleDb errors are rethrown as a general Exception whose message includes the
                // original exception text.
                throw new Exception("Excepção na validação do utilizador" + Exep);
            }

            return ReturnDados;

        }
    }
}
