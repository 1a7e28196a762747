using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Widget;
using SkiaSharp;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JFotosProdutos.Tests
{
    public class MainActivityTests
    {
        /// <summary>
        /// Runs the ApiGeral entry point once per test run on a background task, with --Folder
        /// pointing its database at a new temp folder. It then polls port 63313 up to 100 times,
        /// 100 ms apart (about 10 seconds), and gives false if nothing ever accepts. Server tests
        /// assert this value before doing anything else.
        /// </summary>
        static readonly Lazy<bool> servidor = new(() =>
        {
            var pasta = Directory.CreateTempSubdirectory().FullName;
            Task.Run(() => Assembly.Load("ApiGeral").EntryPoint.Invoke(null, new object[] { new[] { "--Folder", pasta } }));
            for (var i = 0; i < 100; i++)
            {
                try
                {
                    new TcpClient("127.0.0.1", 63313).Dispose();
                    return true;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            return false;
        });

        static string Foto(int largura, int altura)
        {
            // The name holds the size, so two calls with the same size write over the same file.
            var arquivo = Path.Combine(Path.GetTempPath(), $"foto{largura}x{altura}.png");
            using var bitmap = new SKBitmap(largura, altura);
            using var saida = File.Create(arquivo);
            bitmap.Encode(saida, SKEncodedImageFormat.Png, 100);
            return arquivo;
        }

        /// <summary>
        /// Host.Launch clears Dialogs and Shares and builds a new activity, so each call starts on
        /// a fresh screen. Camera stays set until the next call, and null makes the camera answer
        /// Canceled.
        /// </summary>
        static Activity Abrir(string camera, params string[] acoes)
        {
            Host.Camera = camera;
            var atividade = Host.Launch(typeof(MainActivity).Assembly);
            foreach (var acao in acoes)
                Host.Act(acao);
            return atividade;
        }

        [Fact]
        public void IniciarMostraATelaPrincipal()
        {
            Abrir(null, "eproduto=123");
            // This relies on Screen listing views in the order Inflate added them. eservidor is
            // still empty, and ivfoto has no bitmap before a picture is taken.
            Assert.Equal(new[] { "eproduto: 123", "eservidor: ", "btirarfoto: Tirar foto", "benviarfoto: Enviar foto", "ivfoto: empty" }, Host.Screen());
        }

        [Fact]
        public void TirarFotoMostraAPreviaGirada()
        {
            var ivfoto = Abrir(Foto(400, 300), "btirarfoto").FindViewById<ImageView>(Resource.Id.ivfoto);
            // Describe prints the bitmap's width first, so the preview must measure the view's
            // Height by its Width, with the view's sides swapped.
            Assert.Equal($"ivfoto: {ivfoto.Height}x{ivfoto.Width}", Host.Describe("ivfoto"));
            Assert.Empty(Host.Dialogs);
        }

        [Fact]
        public void TirarFotoCanceladaOuInvalidaNaoMostraPrevia()
        {
            // With Camera null the Host answers Canceled, which must leave the preview empty and
            // raise no dialog. A file SkiaSharp can't decode must instead raise exactly one dialog
            // whose title is AVISO!!.
            Abrir(null, "btirarfoto");
            Assert.Equal("ivfoto: empty", Host.Describe("ivfoto"));
            Assert.Empty(Host.Dialogs);
            var invalida = Path.GetTempFileName();
            File.WriteAllText(invalida, "não é uma foto");
            Abrir(invalida, "btirarfoto");
            Assert.Equal("ivfoto: empty", Host.Describe("ivfoto"));
            Assert.StartsWith("AVISO!!: ", Assert.Single(Host.Dialogs));
        }

        [Fact]
        public void EnviarFotoSubstituiALinhaDoProduto()
        {
            Assert.True(servidor.Value);
            // Product 123 is sent twice, first 400 and then 100 pixels wide, and 456 once at 200,
            // all 100 high. Each successful send must clear the product field and the preview
            // without a dialog.
            foreach (var (produto, largura) in new[] { ("123", 400), ("456", 200), ("123", 100) })
            {
                Abrir(Foto(largura, 100), "eservidor=127.0.0.1", "eproduto=" + produto, "btirarfoto", "benviarfoto");
                Assert.Empty(Host.Dialogs);
                Assert.Equal("eproduto: ", Host.Describe("eproduto"));
                Assert.Equal("ivfoto: empty", Host.Describe("ivfoto"));
            }
            // Only two rows may come back, so the second send for 123 must replace its row rather
            // than add one. ApiRead leaves the schema and XML in Shared.dados for MontarTabela to
            // rebuild.
            Assert.True(Shared.ApiRead("SELECT Produto, Imagem FROM prod_imagem WHERE Produto IN (123, 456) ORDER BY Produto"));
            var fotos = Shared.MontarTabela(Shared.dados.Schema, Shared.dados.Xml).Rows.Cast<DataRow>()
                .Select(linha => SKBitmap.Decode(Convert.FromBase64String((string)linha["Imagem"])))
                .Select(foto => foto.Width + "x" + foto.Height);
            // Traced from the inputs: ordered by Produto, 123's last picture (100x100) must be
            // stored as 30x30, and 456's picture (200x100) as 60x30.
            Assert.Equal(new[] { "30x30", "60x30" }, fotos);
        }

        [Fact]
        public void EnviarFotoNaoEnviadaMantemOsCampos()
        {
            Assert.True(servidor.Value);
            Abrir(Foto(400, 300), "eservidor=127.0.0.1", "eproduto=12a", "btirarfoto", "benviarfoto");
            Assert.Empty(Host.Dialogs);
            Assert.Equal("eproduto: 12a", Host.Describe("eproduto"));
            Abrir(Foto(400, 300), "eservidor=127.0.0.2", "eproduto=321", "btirarfoto", "benviarfoto");
            Assert.StartsWith("AVISO!!: APIExec", Assert.Single(Host.Dialogs));
            Assert.Equal("eproduto: 321", Host.Describe("eproduto"));
            Assert.NotEqual("ivfoto: empty", Host.Describe("ivfoto"));
        }

        [Fact]
        public void LerDoServidorMontaATabela()
        {
            Assert.True(servidor.Value);
            Shared.servidor = "127.0.0.1";
            // The table exists because ApiGeral runs the shipped schema script before every
            // command.
            Assert.True(Shared.APIExecutar("INSERT INTO prod_imagem (Produto, Imagem, Imagem2) VALUES (789, 'abc', '');"));
            // This listener accepts connections but never replies, so APIExecutar must give false.
            // Row 789 therefore survives the delete, and the later read must find it.
            var mudo = new TcpListener(IPAddress.Parse("127.0.0.3"), 63313);
            mudo.Start();
            Shared.servidor = "127.0.0.3";
            Assert.False(Shared.APIExecutar("DELETE FROM prod_imagem WHERE Produto = 789;"));
            mudo.Stop();
            Shared.servidor = "127.0.0.1";
            Assert.True(Shared.ApiRead("SELECT Produto, Imagem FROM prod_imagem WHERE Produto = 789"));
            var linha = Assert.Single(Shared.MontarTabela(Shared.dados.Schema, Shared.dados.Xml).Rows.Cast<DataRow>());
            Assert.Equal("abc", linha["Imagem"]);
            // A failing read must return false and leave the server's text in Shared.erro, where
            // ApiGeral puts SQLite's exception message.
            Assert.False(Shared.ApiRead("SELECT * FROM naoexiste"));
            Assert.Contains("no such table", Shared.erro);
        }
    }
}
