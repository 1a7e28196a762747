// Stand-in for the Janus API server: POST /api/geral runs the SQL of "comando" (base64) on the SQLite database
// named by "nomebd", in the folder of setting Folder, its tables from the schema that ships with the app.
using System.Data;
using System.Text;
using Microsoft.Data.Sqlite;

var app = WebApplication.Create(args);
var folder = app.Configuration["Folder"] ?? AppContext.BaseDirectory;
app.MapPost("/api/geral", (Request request) =>
{
    try
    {
        using var connection = new SqliteConnection("Data Source=" + Path.Combine(folder, request.nomebd + ".db"));
        connection.Open();
        var command = connection.CreateCommand();
        using (var schema = new StreamReader(typeof(Request).Assembly.GetManifestResourceStream(request.nomebd + ".sql")))
            command.CommandText = schema.ReadToEnd();
        command.ExecuteNonQuery();
        command.CommandText = Encoding.UTF8.GetString(Convert.FromBase64String(request.comando));
        if (request.tipo == "EXECUTAR")
            return Results.Json(new { msg = command.ExecuteNonQuery().ToString() });
        var table = new DataTable("tabela");
        using (var reader = command.ExecuteReader())
            table.Load(reader);
        StringWriter xsd = new(), xml = new();
        table.WriteXmlSchema(xsd);
        table.WriteXml(xml);
        return Results.Json(new { msg = table.Rows.Count.ToString(), xsd = xsd.ToString(), xml = xml.ToString() });
    }
    catch (Exception ex)
    {
        return Results.Json(new { erro = ex.Message });
    }
});
app.Run(app.Configuration["urls"] ?? "http://127.0.0.1:63313");

record Request(string tipo, string comando, string nomebd);
