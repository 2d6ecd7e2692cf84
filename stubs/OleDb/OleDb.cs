// Stand-in for System.Data.OleDb with the Microsoft Jet provider (an Access file), which do not run
// here. Only the members that the project calls; the work is handed to Microsoft.Data.Sqlite, and the
// database file named by "Data Source" is a SQLite file. It takes the Jet SQL that the project uses:
// "?" parameters bound by position (their names are ignored, as in OleDb), "select top N" and
// "SELECT @@IDENTITY". Integer values are given as Int32, as Jet's Long Integer.
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace System.Data.OleDb
{
    public enum OleDbType { Boolean, Char, Date, Double, Integer, WChar }

    public class OleDbException : Exception
    {
        public OleDbException(string message, Exception inner) : base(message, inner) { }
    }

    public class OleDbConnection
    {
        internal SqliteConnection Ligacao;

        public string ConnectionString { get; set; }

        public void Open()
        {
            DbConnectionStringBuilder oleDb = new DbConnectionStringBuilder();
            oleDb.ConnectionString = ConnectionString;
            // Only the Data Source keyword is read here; Provider and any other keywords are
            // ignored, whereas OleDb requires a registered provider to open.
            Ligacao = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = (string)oleDb["Data Source"] }.ToString());
            Ligacao.Open();
        }

        public void Close()
        {
            // Close before Open throws here, because Ligacao is still null, while OleDb allows
            // Close at any time.
            Ligacao.Close();
        }
    }

    public class OleDbTransaction
    {
        public OleDbConnection Connection { get; internal set; }
    }

    public class OleDbParameter : ICloneable
    {
        internal OleDbType Tipo;

        public object Value { get; set; }

        object ICloneable.Clone()
        {
            return MemberwiseClone();
        }
    }

    public class OleDbParameterCollection : List<OleDbParameter>
    {
        public OleDbParameter Add(string parameterName, OleDbType oleDbType)
        {
            OleDbParameter parametro = new OleDbParameter { Tipo = oleDbType };
            Add(parametro);
            return parametro;
        }

        public OleDbParameter AddWithValue(string parameterName, object value)
        {
            // AddWithValue always marks the value as WChar, so Valor turns it into invariant text;
            // OleDb instead infers the type from the value, such as Integer for an int.
            OleDbParameter parametro = new OleDbParameter { Tipo = OleDbType.WChar, Value = value };
            Add(parametro);
            return parametro;
        }
    }

    public class OleDbCommand
    {
        private readonly string texto;
        private readonly OleDbConnection ligacao;

        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            texto = cmdText;
            ligacao = connection;
        }

        /// <summary>
        /// Transaction is stored but never applied to the SQLite command, so each statement commits
        /// on its own.
        /// </summary>
        public OleDbTransaction Transaction { get; set; }

        public OleDbParameterCollection Parameters { get; } = new OleDbParameterCollection();

        public int ExecuteNonQuery()
        {
            return Executa(comando => comando.ExecuteNonQuery());
        }

        public object ExecuteScalar()
        {
            return Executa(comando => Inteiro(comando.ExecuteScalar()));
        }

        public OleDbDataReader ExecuteReader()
        {
            return new OleDbDataReader(Executa(comando => comando.ExecuteReader()));
        }

        // Traduz o SQL de Jet e liga os parâmetros "?" pela sua ordem
        internal T Executa<T>(Func<SqliteCommand, T> execucao)
        {
            string sql = Regex.Replace(texto, @"@@IDENTITY", "last_insert_rowid()", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"^\s*select\s+top\s+(\d+)\s+(.*?)[\s;]*$", "select $2 limit $1",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);
            int posicao = 0;
            SqliteCommand comando = ligacao.Ligacao.CreateCommand();
            comando.CommandText = Regex.Replace(sql, @"\?", m => "@p" + posicao++);
            for (int i = 0; i < Parameters.Count; i++)
                comando.Parameters.AddWithValue("@p" + i, Valor(Parameters[i]));
            try
            {
                return execucao(comando);
            }
            catch (SqliteException ex)
            {
                throw new OleDbException(ex.Message, ex);
            }
        }

        // Converte o valor para o tipo do parâmetro, como o OleDb faz
        private static object Valor(OleDbParameter parametro)
        {
            object valor = parametro.Value;
            if (valor == null || valor == DBNull.Value)
                return DBNull.Value;
            switch (parametro.Tipo)
            {
                case OleDbType.Boolean: return Convert.ToBoolean(valor, CultureInfo.InvariantCulture);
                case OleDbType.Date: return Convert.ToDateTime(valor, CultureInfo.InvariantCulture);
                case OleDbType.Double: return Convert.ToDouble(valor, CultureInfo.InvariantCulture);
                case OleDbType.Integer: return Convert.ToInt32(valor, CultureInfo.InvariantCulture);
                default: return Convert.ToString(valor, CultureInfo.InvariantCulture);
            }
        }

        private static object Inteiro(object valor)
        {
            return valor is long ? (object)Convert.ToInt32(valor) : valor;
        }
    }

    public class OleDbDataReader
    {
        private readonly SqliteDataReader leitor;

        internal OleDbDataReader(SqliteDataReader leitor)
        {
            this.leitor = leitor;
        }

        public bool HasRows
        {
            get { return leitor.HasRows; }
        }

        public void Close()
        {
            leitor.Close();
        }
    }

    public class OleDbDataAdapter
    {
        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
        {
            SelectCommand = new OleDbCommand(selectCommandText, selectConnection);
        }

        public OleDbCommand SelectCommand { get; }

        public int Fill(DataSet dataSet)
        {
            return Fill(dataSet, "Table");
        }

        // Junta as linhas à tabela, com colunas dos tipos que o Jet daria aos tipos declarados
        public int Fill(DataSet dataSet, string srcTable)
        {
            DataTable tabela = dataSet.Tables.Contains(srcTable) ? dataSet.Tables[srcTable] : dataSet.Tables.Add(srcTable);
            // Fill needs the connection already open here; OleDb's adapter opens a closed
            // connection itself and closes it afterwards.
            return SelectCommand.Executa(comando =>
            {
                using (SqliteDataReader leitor = comando.ExecuteReader())
                {
                    for (int i = tabela.Columns.Count; i < leitor.FieldCount; i++)
                        tabela.Columns.Add(leitor.GetName(i), Tipo(leitor.GetDataTypeName(i)));
                    int linhas = 0;
                    for (; leitor.Read(); linhas++)
                    {
                        object[] valores = new object[leitor.FieldCount];
                        for (int i = 0; i < valores.Length; i++)
                            valores[i] = leitor.IsDBNull(i) ? DBNull.Value
                                : Convert.ChangeType(leitor.GetValue(i), tabela.Columns[i].DataType, CultureInfo.InvariantCulture);
                        tabela.LoadDataRow(valores, true);
                    }
                    return linhas;
                }
            });
        }

        private static Type Tipo(string tipoDeclarado)
        {
            switch (tipoDeclarado.ToLowerInvariant())
            {
                case "integer": return typeof(int);
                case "bit": return typeof(bool);
                case "datetime": return typeof(DateTime);
                case "double": case "real": return typeof(double);
                default: return typeof(string);
            }
        }
    }
}
