/*
 * Checks users against tblUtilizadores and looks up names. ValidaUtilizador is the login check
 * used by almost every other service: it gives UtilizadorNaoExiste for an unknown pair,
 * tipoUtilizadorAdministrador when tipoUtilizador is "1", and TipoUtilizadorNormal otherwise.
 */
using System.Data;
using System.Web;
using ModuloComum.TelecomunicacoesEnum;
using System.Data.OleDb;

namespace Telecomunicacoes
{
    /// <summary>
    /// Internal implementation of IUtilizador; other classes create it directly to check logins.
    /// </summary>
    class Utilizador:IUtilizador
    {
        #region IUtilizador Members

        
        //Valida o utilizador pelo login e pela password
        public EnumGeral ValidaUtilizador(string login, string password)
        {
            DataSet ds;
            // Login and password are bound in the order of the two ? markers.
            object[] campos ={ "@login", OleDbType.WChar, login, "@password", OleDbType.WChar, password };
            ds = UtilBD.ExecuteDataSet("select codUtilizador,nome,tipoUtilizador,login,password from tblUtilizadores where login=? and password=?", campos);
            if (ds.IsInitialized)
            {
                //Se o utilizador existe, então verifica se é utilizador ou administrador
                if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    // Only the value "1" counts as administrator; any other value, including an
                    // empty one, gives a normal user.
                    if (ds.Tables[0].Rows[0]["TipoUtilizador"].ToString() == "1")
                        return EnumGeral.tipoUtilizadorAdministrador;
                    else
                        return EnumGeral.TipoUtilizadorNormal;
                }
                else
                    return EnumGeral.UtilizadorNaoExiste;
            }
            else
                return EnumGeral.UtilizadorNaoExiste;
        }

        //Obtém o nome do utilizador com o login pesquisado
        public string ObterNome(string login, string password, string loginAPesquisar)
        {
            // Any valid user, normal or administrator, may look up the name of any login.
            if (ValidaUtilizador(login, password) != EnumGeral.UtilizadorNaoExiste)
            {
                object[] campos ={ "@login", OleDbType.WChar, loginAPesquisar };
                DataSet ds = UtilBD.ExecuteDataSet("select nome from tblUtilizadores where login=?", campos);
                if (ds.Tables[0].Rows.Count > 0)
                    return ds.Tables[0].Rows[0]["nome"].ToString();
            }
            // null covers both a wrong login and a searched login that has no row.
            return null;
        }


        #endregion
    }
}
