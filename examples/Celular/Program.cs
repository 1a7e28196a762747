// The start: hands the app to the Android stand-in host and applies the user's actions, in order:
// ID=TEXT types TEXT into that field, ID taps that view; --camera FILE is the picture the camera takes.
using System;
using System.Linq;
using Android.App;

var acoes = args.ToList();
var camera = acoes.IndexOf("--camera");
if (camera >= 0)
{
    Host.Camera = acoes[camera + 1];
    // Drops the flag and its file so that only view actions reach Act.
    acoes.RemoveRange(camera, 2);
}
Host.Launch(typeof(JFotosProdutos.MainActivity).Assembly);
acoes.ForEach(Host.Act);
foreach (var linha in Host.Screen())
    Console.WriteLine(linha);
