/*
 * Lets the user photograph a product with the device camera, preview it, and send the picture to a
 * server as base64 PNG text tied to a numeric product code. TiraFoto starts the camera with
 * request code 99 and points it at a file in the app cache. OnActivityResult then loads that file,
 * shrinks it, shows a rotated preview and keeps the encoded image in nfoto. EnviarFoto replaces
 * the product's image row on the server through Shared.APIExecutar. nfoto is the state the steps
 * share: sending does nothing until a capture has filled it, and a successful send empties it.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Widget;
using AndroidX.Core.Content;
using Java.IO;
using JFotosProdutos;

namespace JFotosProdutos
{
    [Activity(Label = "Janus Fotos Produtos", MainLauncher = true, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : Activity
    {
        EditText eproduto;
        EditText eservidor;
        Button btirarfoto;
        Button benviarfoto;
        ImageView ivfoto;
        /// <summary>
        /// nomeCache is the file TiraFoto asks the camera to write and OnActivityResult reads back;
        /// nfoto holds the base64 PNG of the last capture, and an empty value means there is
        /// nothing to send.
        /// </summary>
        string nomeCache = "";
        string nfoto = "";
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Set our view from the "main" layout resource
            SetContentView(Resource.Layout.activity_main);

            eproduto = FindViewById<EditText>(Resource.Id.eproduto);
            eservidor = FindViewById<EditText>(Resource.Id.eservidor);
            btirarfoto = FindViewById<Button>(Resource.Id.btirarfoto);
            btirarfoto.Click += delegate { TiraFoto(); };
            benviarfoto = FindViewById<Button>(Resource.Id.benviarfoto);
            benviarfoto.Click += delegate { EnviarFoto(); };
            ivfoto = FindViewById<ImageView>(Resource.Id.ivfoto);

        }
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Android.App.Result resultCode, Intent data)
        {
            try
            {
                int altura = 0;
                int largura = 0;
                GC.Collect();
                // 99 must match the request code passed in TiraFoto; a cancelled capture skips
                // this block, so any earlier nfoto stays as it was.
                if (requestCode == 99)
                {
                    if (resultCode == Result.Ok)
                    {
                        nfoto = "";
                        Bitmap bm = BitmapFactory.DecodeFile(nomeCache);
                        altura = bm.Height;
                        largura = bm.Width;
                        // The stored image is 30% of the camera size in each direction, e.g.
                        // 4000x3000 becomes 1200x900, which also makes the base64 text much
                        // shorter.
                        altura = (int)(altura * 0.3);
                        largura = (int)(largura * 0.3);
                        bm = Shared.Reescalar(bm, largura, altura);
                        var l = ivfoto.Width;
                        var a = ivfoto.Height;
                        // The preview is scaled again to the ImageView's current pixel size, so it
                        // depends on the view having been laid out.
                        Bitmap rszim = Shared.Reescalar(bm, l, a);
                        // Only the preview is rotated 90 degrees; the bitmap that gets encoded
                        // keeps the camera's orientation.
                        rszim = Shared.Rotacionar(rszim, 90);

                        var n = Shared.localdados;
                        if (bm != null)
                        {
                            ivfoto.SetImageBitmap(rszim);
                            n = System.IO.Path.Combine(n, "v" + Shared.visitasel.ToString("00000000") + "_cg01.jpg");
                            // nfoto receives the base64 text of the PNG-encoded 30% bitmap, and
                            // that text is what EnviarFoto sends.
                            nfoto = Shared.GravarFoto(bm, n);
                        }
                        bm = null;
                        rszim = null;
                        GC.Collect();
                    }
                }
            }

            catch (Exception ex)
            {
                Shared.Alerta(this, ex.Message);
            }

        }
        private void TiraFoto()
        {
            try
            {
                // The camera app writes the full-size photo to this path, and OnActivityResult
                // decodes it from nomeCache.
                nomeCache = System.IO.Path.Combine(CacheDir.AbsolutePath, System.IO.Path.GetTempFileName());

                Java.IO.File imgFile = new Java.IO.File(nomeCache);
                // A content URI from FileProvider lets the camera app write into this app's
                // private cache; the authority must match the provider declared in the manifest.
                Android.Net.Uri photoURI = FileProvider.GetUriForFile(this, PackageName + ".fileprovider", imgFile);

                Intent camera = new Intent(MediaStore.ActionImageCapture);
                camera.PutExtra(MediaStore.ExtraOutput, photoURI);

                StartActivityForResult(camera, 99);
            }
            catch (Exception ex)
            {
                Shared.Alerta(this, ex.Message);
            }
        }
        // enviar
        private void EnviarFoto()
        {
            try
            {
                // Each missing input makes the method return without any message; the product code
                // must also parse as a long, so only a plain number is placed into the SQL text
                // below.
                if (eproduto.Text.Trim() == "") return; 
                if(eservidor.Text.Trim()== "") return;
                if (nfoto.Trim() == "") return;
                if (!long.TryParse(eproduto.Text.Trim(), out _)) return;

                // Every later API call posts to this host. The DELETE runs before the INSERT so
                // the product keeps a single image row; if the DELETE succeeds and the INSERT
                // fails, the product is left with no row and the alert shows Shared.erro.
                Shared.servidor = eservidor.Text.Trim();
                // envia para serv
                if (!Shared.APIExecutar("DELETE FROM prod_imagem WHERE Produto = " + eproduto.Text.Trim() + ";") ||
                    !Shared.APIExecutar(
                        "INSERT INTO prod_imagem (Produto, Imagem, Imagem2) " +
                        "VALUES (" + eproduto.Text.Trim() + ", '" + nfoto + "', '');"))
                {
                    Shared.Alerta(this, Shared.erro);
                    return;
                }
                // Clearing the inputs after success stops the same photo from being sent twice,
                // because the nfoto guard now returns early.
                eproduto.Text = "";
                nfoto = "";
                ivfoto.SetImageBitmap(null);
            }
            catch (Exception ex)
            {
                Shared.Alerta(this, ex.Message);
            }

        }
    }
}
