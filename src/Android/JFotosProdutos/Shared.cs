/*
 * Holds static helpers and global state for the app: posting base64-wrapped SQL commands to an
 * HTTP JSON API, bitmap scaling, rotation and encoding, alert dialogs, base64 text conversion and
 * a license hash. Static fields carry state between calls. servidor must be set before any API
 * call. AcessarApi fills txtretorno and dados, and ApiRead and APIExecutar copy its success flag
 * into result and then inspect txtretorno. Most helpers catch their own exceptions and return
 * false, null or "" instead, leaving a message in erro for the caller to show.
 */
using Android.Graphics;
using Newtonsoft.Json;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace JFotosProdutos
{
    /// <summary>
    /// Maps the JSON reply keys msg, erro, xsd and xml; Schema and Xml have the same shape as the
    /// two strings MontarTabela takes.
    /// </summary>
    public class retorno
    {
        [JsonProperty("msg")]
        public string Message { get; set; }
        [JsonProperty("erro")]
        public string Error { get; set; }
        [JsonProperty("xsd")]
        public string Schema { get; set; }
        [JsonProperty("xml")]
        public string Xml { get; set; }
    };
    public static class Shared
    {
        public static string erro = "";
        public static string txtretorno = "";
        public static string servidor = "";
        public static string idapp = "";
        public static long idprof = 0;
        public static long idsel = 0;
        public static string txtsel = "";
        public static string regsel = "";
        public static long visitasel = 0;
        public static long tratamentosel = 0;
        public static string tinfesta = "";
        public static string qualfoto = "";
        public static int idfoto = 0;
        public static string localdados = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        public static string versao = "1.00";
        public static string filtro = "";

        public static retorno dados;
        public static bool result;
        /// <summary>
        /// Returns true when double.Parse accepts the text under the current culture; null, empty
        /// or non-numeric text throws inside and yields false.
        /// </summary>
        public static bool ENumerico(string text)
        {
            try
            {
                double.Parse(text);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        // acesso API
        public static HttpClient cliente = null;

        /// <summary>
        /// Creates a new HttpClient for each call with a 30-second timeout and posts the JSON to
        /// the fixed port and path on servidor. It blocks on .Result, so it has already finished
        /// when it returns. It returns true for any reply body that deserializes, even one that
        /// reports a server error; callers find those by checking txtretorno. A timeout, connection
        /// failure or bad JSON puts the full exception text in erro and returns false.
        /// </summary>
        public static async Task<bool> AcessarApi(string envio, int espera)
        {
            string responseContent = "";
            try
            {
                cliente = new HttpClient();
                cliente.Timeout = TimeSpan.FromSeconds(30);

                var content = new StringContent(envio, Encoding.UTF8, "application/json");
                responseContent = "http://" + servidor.Trim() + ":63313/api/geral";
                responseContent = cliente.PostAsync(responseContent, content).Result.Content.ReadAsStringAsync().Result;
                txtretorno = responseContent;

                dados = JsonConvert.DeserializeObject<retorno>(responseContent);
                return true;
            }
            catch (Exception Ex)
            {
                erro = Ex.ToString();
                return false;
            }
        }
        public static bool ApiRead(string query)
        {
            string envio = "";
            try
            {
                // The SQL is base64-encoded so quotes in it cannot break the hand-built JSON
                // string; for example, "SELECT 1" is sent as "U0VMRUNUIDE=".
                envio = "{ \"tipo\" : \"LER\", \"comando\" : \""
                              + TextoTo64(query)
                              + "\", \"nomebd\" : \"janusdb\" }";
                // The blocking call runs on a thread-pool thread, outside the caller's
                // synchronization context, while Wait still holds the caller until it finishes;
                // its outcome comes back through the static result field.
                System.Threading.Tasks.Task.Run(() => result = AcessarApi(envio, 30).Result).Wait();

                if (!result)
                {
                    erro = "Erro api... " + erro;
                    gravarelog("APILer", "Erro api...", "");
                    return false;
                }
                // The check is textual: any reply containing the quoted key "erro" counts as a
                // failure, whatever its value.
                if (txtretorno.IndexOf("\"erro\"") != -1)
                {
                    erro = "APILEr: " + txtretorno;
                    gravarelog("comunic", txtretorno, "");
                    return false;
                }
                GC.Collect();
                return true;
            }
            catch (Exception Ex)
            {
                gravarelog("APILer", Ex.Message, Ex.ToString());
                erro = Ex.Message;
                return false;

            }
        }
        public static bool APIExecutar(string query)
        {
            string envio = "";
            try
            {
                envio = "{ \"tipo\" : \"EXECUTAR\", \"comando\" : \""
                              + TextoTo64(query)
                              + "\", \"nomebd\" : \"janusdb\" }";
                // Same pattern as ApiRead, with the command type EXECUTAR instead of LER.
                System.Threading.Tasks.Task.Run(() => result = AcessarApi(envio, 30).Result).Wait();

                if (!result)
                {
                    erro = "APIExec... " + erro;
                    gravarelog("APIExec", "Erro api..", "Erro api...");
                    return false;
                }
                if (txtretorno.IndexOf("\"erro\"") != -1)
                {
                    erro = "APIExec: " + txtretorno;
                    gravarelog("APIExec", txtretorno, "");
                    return false;
                }
                GC.Collect();
                return true;
            }
            catch (Exception Ex)
            {
                gravarelog("APIExec", Ex.Message, Ex.ToString());
                erro = Ex.Message;
                return false;

            }
        }
        /// <summary>
        /// Ignores all three arguments and only forces a garbage collection, so none of the log
        /// calls record anything.
        /// </summary>
        public static void gravarelog(string modulo, string merro, string derro)
        {
            GC.Collect();
        }

        /// <summary>
        /// Overwrites or creates the named file in the MyDocuments folder, the same folder
        /// Compartilhar shares from, and returns false on any write error.
        /// </summary>
        public static bool arq_gravar(string arquivo, string dados)
        {
            try
            {
                File.WriteAllText(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), arquivo), dados);
                return true;
            }
            catch (Exception ex)
            {
                gravarelog("arq_gravar", ex.Message, ex.ToString());
                return false;
            }
        }
        /// <summary>
        /// The schema is read first so the table gets its columns and types before ReadXml loads
        /// the rows; any failure returns null and sets erro.
        /// </summary>
        public static DataTable MontarTabela(string xsd, string xml)
        {
            try
            {
                DataTable xtabela = new DataTable();
                TextReader stringSchema = new StringReader(xsd);
                xtabela.ReadXmlSchema(stringSchema);
                stringSchema = new StringReader(xml);
                xtabela.ReadXml(stringSchema);
                stringSchema.Dispose();
                return xtabela;
            }
            catch (Exception Ex)
            {
                erro = Ex.Message;
                gravarelog("MontarTabela", Ex.Message, Ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// StreamWriter's default UTF-8 encoding decides the bytes, so accented text becomes
        /// multi-byte sequences before base64 encoding.
        /// </summary>
        public static string TextoTo64(string texto)
        {
            MemoryStream memStream = new MemoryStream();
            StreamWriter w = new StreamWriter(memStream);
            try
            {
                w.Write(texto);
                w.Flush();
                return (Convert.ToBase64String(memStream.ToArray()));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Reverses TextoTo64; text that is not valid base64 throws FormatException and yields "".
        /// </summary>
        public static string TextoFrom64(string texto)
        {
            MemoryStream memStream = new MemoryStream();
            StreamReader r = new StreamReader(memStream);
            try
            {
                memStream = new MemoryStream(Convert.FromBase64String(texto));
                r = new StreamReader(memStream);
                return r.ReadToEnd();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return "";
            }
        }

        /// <summary>
        /// For each digit of the trimmed pCNPJ, appends the constant's character at that index,
        /// which doubles the length; any non-digit makes int.Parse throw and the result is "". The
        /// shorter of that string and pmac is padded ('_' for the first, '-' for the MAC) to equal
        /// length. The two are then interleaved, MAC character first, hashed with MD5 over ASCII,
        /// and written as hex with a hyphen after every two bytes. For example, 14 digits give 28
        /// characters, a 17-character pmac gets 11 hyphens, and 56 characters are hashed into eight
        /// four-digit groups such as "1A2B-...-9F0E".
        /// </summary>
        public static string CalcularLicenca(string pCNPJ, string pmac)
        {
            const string chave = "JanusTecno";
            int i, ler, ind;
            string cnpj, mac, local, resultado;
            byte[] bytes, hashBytes;

            try
            {
                cnpj = pCNPJ.Trim();
                ind = cnpj.Length;
                for (i = 0; i < ind; i++)
                {
                    ler = int.Parse(cnpj.Substring(i, 1));
                    cnpj += chave.Substring(ler, 1);
                }
                mac = pmac;
                ind = pmac.Length;
                ind = cnpj.Length - ind;
                if (ind < 0)
                {
                    ind *= -1;
                    cnpj += new string('_', ind);
                }
                else
                    mac += new string('-', ind);
                local = "";
                for (i = 0; i < cnpj.Length; i++)
                    local += mac.Substring(i, 1) + cnpj.Substring(i, 1);
                cnpj = local;

                bytes = System.Text.Encoding.ASCII.GetBytes(cnpj);
                hashBytes = new MD5CryptoServiceProvider().ComputeHash(bytes);
                resultado = "";
                ler = 0;
                int txhasbytes = hashBytes.Length - 1;
                for (i = 0; i <= txhasbytes; i++)
                {
                    resultado += hashBytes[i].ToString("X2");
                    ler++;
                    if (ler == 2)
                    {
                        if (i < hashBytes.Length - 1)
                            resultado += "-";
                        ler = 0;

                    }
                }
                return resultado;
            }
            catch (Exception ex)
            {
                gravarelog("CalcularLicenca", ex.Message, ex.ToString());
                return "";
            }
        }

        /// <summary>
        /// Opens the system share sheet for the named file in MyDocuments, using the file name as
        /// the title.
        /// </summary>
        public static async void Compartilhar(string arquivo)
        {
            await Xamarin.Essentials.Share.RequestAsync(new Xamarin.Essentials.ShareFileRequest
            {
                Title = arquivo,
                File = new Xamarin.Essentials.ShareFile(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), arquivo))
            });
        }

        public static Android.App.AlertDialog.Builder alerta = null;
        public static Android.App.Dialog dialogo = null;
        /// <summary>
        /// The builder and dialog are kept in static fields so the OK handler can dispose them when
        /// pressed; any failure to show the dialog is stored in erro instead of thrown.
        /// </summary>
        public static void Alerta(Android.Content.Context contexto, string msg)
        {
            try
            {
                alerta = new Android.App.AlertDialog.Builder(contexto);
                alerta.SetTitle("AVISO!!");
                alerta.SetMessage(msg);
                alerta.SetPositiveButton(" OK ", (senderAlert, args) =>
                {
                    dialogo.Dispose();
                    alerta.Dispose();
                    GC.Collect();
                });
                dialogo = alerta.Create();
                dialogo.Show();
            }
            catch (Exception ex)
            {
                erro = ex.Message;
            }
        }

        /// <summary>
        /// Scales by the width ratio only and aligns the image to the bottom. For a 1200x900 bitmap
        /// drawn into 600x800, scale is 0.5, the drawn height is 450 and yTranslation is 350, so
        /// the top 350 rows stay transparent. PreScale after PostTranslate applies the scale before
        /// the shift.
        /// </summary>
        public static Bitmap Reescalar(Bitmap original, int largura, int altura)
        {
            try
            {
                Bitmap cropImg = Bitmap.CreateBitmap(largura, altura, Bitmap.Config.Argb8888);

                float originWidth = original.Width;
                float originHeight = original.Height;

                Canvas canvas = new Canvas(cropImg);
                float scale = largura / originWidth;
                float xTranslation = 0.0f;
                float yTranslation = altura - originHeight * scale;
                Matrix transformation = new Matrix();
                transformation.PostTranslate(xTranslation, yTranslation);
                transformation.PreScale(scale, scale);

                Paint paint = new Paint();
                paint.FilterBitmap = true;
                canvas.DrawBitmap(original, transformation, paint);
                return cropImg;
            }
            catch (Exception ex)
            {
                erro = ex.Message;
                return null;
            }

        }
        /// <summary>
        /// A positive angle turns clockwise, and CreateBitmap sizes the result to the rotated
        /// bounds, so 90 degrees turns 600x800 into 800x600; filtering smooths the resampled
        /// pixels.
        /// </summary>
        public static Bitmap Rotacionar(Bitmap original, float graus)
        {
            try
            {
                Bitmap retorno;
                Matrix matrix = new Matrix();
                matrix.PostRotate(graus);

                retorno = Bitmap.CreateBitmap(original, 0, 0, original.Width, original.Height, matrix, true);
                return retorno;
            }
            catch (Exception ex)
            {
                erro = ex.Message;
                return null;
            }

        }
        /// <summary>
        /// Returns the PNG bytes as base64 text; PNG is lossless, so the quality value 100 has no
        /// effect. An IOException gives "" and sets erro.
        /// </summary>
        public static string GravarFoto(Bitmap bm, string onde)
        {
            var stream = new MemoryStream();

            try
            {
                bm.Compress(Bitmap.CompressFormat.Png, 100, stream);

                var btarray = System.Convert.ToBase64String(stream.ToArray());
                stream.Dispose();

                return btarray;
            }
            catch (IOException e)
            {
                erro = e.Message;
                return "";
            }
        }
    }
}
