/*
 * Starts the web API. The AppSettings section is bound for injection and also read once here to
 * configure the PostgreSQL context, JWT bearer validation and the Stripe client. The app is then
 * built, pending migrations are applied, and the request pipeline is set up. Requests pass the
 * wwwroot and stream-folder file handlers, then authentication and the account middleware, and
 * then reach controllers or the /socket hub.
 */
using System.Text;
using Com.Brimedor.Entities;
using Com.Brimedor.Infrastructure;
using Com.Brimedor.Repositories;
using Com.Brimedor.Services.Impls;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.FileProviders;
using Microsoft.IdentityModel.Tokens;
using Stripe;

var builder = WebApplication.CreateBuilder(args);

var appSettingsSection = builder.Configuration.GetSection("AppSettings");
builder.Services.Configure<AppSettings>(appSettingsSection);
// Get returns null when the section is absent, and every use of appSettings below would then throw
// at startup.
var appSettings = appSettingsSection.Get<AppSettings>();

builder.Services.AddDbContext<BrimedorContext>(options => options.UseNpgsql(appSettings.ConnectionString));
builder.Services.AddScoped<UnitOfWork>();
builder.Services.RegisterServices();
builder.Services.AddControllers();
builder.Services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme)
    .AddJwtBearer(options =>
    {
        // Only the signature, checked against the ASCII bytes of Secret32Key, and the default
        // lifetime check apply. Issuer and audience are not validated.
        options.TokenValidationParameters = new TokenValidationParameters
        {
            ValidateIssuerSigningKey = true,
            IssuerSigningKey = new SymmetricSecurityKey(Encoding.ASCII.GetBytes(appSettings.Secret32Key)),
            ValidateIssuer = false,
            ValidateAudience = false
        };
        // the hub's WebSockets and server-sent events carry the token in the query
        options.Events = new JwtBearerEvents
        {
            OnMessageReceived = context =>
            {
                // Requests outside /socket keep reading the token from the Authorization header.
                if (context.Request.Path.StartsWithSegments("/socket")) context.Token = context.Request.Query["access_token"];
                return Task.CompletedTask;
            }
        };
    });

// the key first: CheckPaymentAsync sets it again, and a changed key would drop the client pointed at StripeApiBase
StripeConfiguration.ApiKey = appSettings.PaymentSettings.StripeApiKey;
StripeConfiguration.StripeClient = new StripeClient(appSettings.PaymentSettings.StripeApiKey, apiBase: appSettings.PaymentSettings.StripeApiBase);

var app = builder.Build();

// The context is scoped, so a scope is opened to migrate once before any request is served.
using (var scope = app.Services.CreateScope())
{
    scope.ServiceProvider.GetRequiredService<BrimedorContext>().Database.Migrate();
}

// PhysicalFileProvider throws for a missing root directory, so the folder is created first.
Directory.CreateDirectory(appSettings.StreamFolder);
app.UseStaticFiles();
var streamContentTypes = new FileExtensionContentTypeProvider();
// Sets the .m3u8 type and keeps the other default mappings.
streamContentTypes.Mappings[".m3u8"] = "application/vnd.apple.mpegurl";
// Both file handlers run before authentication, so these files are served without a token.
app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(Path.GetFullPath(appSettings.StreamFolder)), ContentTypeProvider = streamContentTypes });
app.UseAuthentication();
// Placed after UseAuthentication so that the middleware can see the signed-in user.
app.UseMiddleware<AccountControlMiddleware>();
app.MapControllers();
app.MapHub<SocketHub>("/socket");

app.Run();

public partial class Program
{
}
