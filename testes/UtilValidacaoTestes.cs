/*
 * Checks the three ModuloComum validators at their limits: a phone number passes with nine digits
 * and fails with eight or with a letter, and taxpayer and BI numbers need more than six digits.
 */
using ModuloComum;
using Xunit;

namespace Testes
{
    public class UtilValidacaoTestes
    {
        [Fact]
        public void ValidaNumeroTelefoneQuerNoveAlgarismos()
        {
            Assert.True(UtilValidacao.ValidaNumeroTelefone("912345678"));
            Assert.False(UtilValidacao.ValidaNumeroTelefone("91234567"));
            Assert.False(UtilValidacao.ValidaNumeroTelefone("91234567a"));
        }

        [Fact]
        public void ValidaNumeroContribuinteQuerMaisDeSeisAlgarismosNumInt32()
        {
            Assert.True(UtilValidacao.ValidaNumeroContribuinte("1234567"));
            Assert.False(UtilValidacao.ValidaNumeroContribuinte("123456"));
            // Ten digits, but 9999999999 is above Int32.MaxValue, 2147483647, so it fails.
            Assert.False(UtilValidacao.ValidaNumeroContribuinte("9999999999"));
        }

        [Fact]
        public void ValidaNumeroBIQuerMaisDeSeisAlgarismosNumInt32()
        {
            Assert.True(UtilValidacao.ValidaNumeroBI("12345678"));
            Assert.False(UtilValidacao.ValidaNumeroBI("123456"));
            Assert.False(UtilValidacao.ValidaNumeroBI("1234567x"));
        }
    }
}
