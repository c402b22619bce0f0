/*
 * Configures and starts the web host. Controllers and Swagger are registered and startup settings
 * are copied into static fields; then the pipeline is built and run.
 */
using MobileApi.Model;

var builder = WebApplication.CreateBuilder(args);

// Add services to the container.

builder.Services.AddControllers();
// Learn more about configuring Swagger/OpenAPI at https://aka.ms/aspnetcore/swashbuckle
builder.Services.AddEndpointsApiExplorer();
builder.Services.AddSwaggerGen();



// This must run before app.Run so the static connection string exists before any request; a
// missing "conn" entry leaves it null.
global.connectionString= builder.Configuration.GetConnectionString("conn");
// A missing BillPrinterFolder setting keeps the folder's current value.
BillPrinter.Folder = builder.Configuration["BillPrinterFolder"] ?? BillPrinter.Folder;

builder.Services.AddApplicationInsightsTelemetry();
var app = builder.Build();

// Configure the HTTP request pipeline.
if (app.Environment.IsDevelopment()||app.Environment.IsProduction())
{
    app.UseSwagger();
    app.UseSwaggerUI();
}

app.UseHttpsRedirection();

app.UseAuthentication();
app.UseAuthorization();

app.MapControllers();

app.Run();



namespace MobileApi
{
    public class WeatherForecast
    {
        public DateTime Date { get; set; }

        public int TemperatureC { get; set; }

        /// <summary>
        /// Dividing by 0.5556 approximates multiplying by 1.8, and the cast truncates, so 20 °C
        /// gives 32 + 35 = 67.
        /// </summary>
        public int TemperatureF => 32 + (int)(TemperatureC / 0.5556);

        public string? Summary { get; set; }
    }
}
