/*
 * Checks Shared's helpers, none of which needs the API server: the licence key's format and its
 * dependence on the MAC, a base64 round trip of accented text, numeric detection, and writing a
 * file that is then offered to the Host's share sheet.
 */
using System.IO;
using System.Linq;
using Android.App;
using Xunit;

namespace JFotosProdutos.Tests
{
    public class SharedTests
    {
        [Fact]
        public void CalcularLicencaDependeDoCnpjEDoMac()
        {
            var licenca = Shared.CalcularLicenca("12345678000195", "00:1A:2B:3C:4D:5E");
            // The key must be eight dash-joined groups of four uppercase hex digits, and changing
            // one MAC digit must change it.
            Assert.Matches("^[0-9A-F]{4}(-[0-9A-F]{4}){7}$", licenca);
            Assert.NotEqual(licenca, Shared.CalcularLicenca("12345678000195", "00:1A:2B:3C:4D:5F"));
            // A CNPJ with punctuation must give an empty key rather than throw.
            Assert.Equal("", Shared.CalcularLicenca("12.345.678/0001-95", "00:1A:2B:3C:4D:5E"));
        }

        [Fact]
        public void TextoBase64ENumero()
        {
            Assert.Equal("Café, pão e ação", Shared.TextoFrom64(Shared.TextoTo64("Café, pão e ação")));
            Assert.True(Shared.ENumerico("123"));
            Assert.False(Shared.ENumerico("12a"));
        }

        [Fact]
        public void GravarECompartilharArquivo()
        {
            Assert.True(Shared.arq_gravar("produtos.txt", "123;Café"));
            Shared.Compartilhar("produtos.txt");
            var (titulo, arquivo) = Host.Shares.Last();
            Assert.Equal("produtos.txt", titulo);
            Assert.Equal("123;Café", File.ReadAllText(arquivo));
        }
    }
}
