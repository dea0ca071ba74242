using Com.Brimedor.Entities;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace Com.Brimedor.API.Tests;

// The real program on a test database of the local PostgreSQL, emptied at each run (the start migrates it again).
public class ApiFactory : WebApplicationFactory<Program>
{
    public const string ConnectionString = "Host=localhost;Port=5432;Database=brimedor_test;Username=brimedor;Password=brimedor";

    public ApiFactory()
    {
        // the program reads Templates/, Resources/ and writes its files relative to src/, where it starts from
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        // Walks up from the test output folder. With no src/Com.Brimedor.API.csproj above it, dir
        // becomes null and the loop throws.
        while (!File.Exists(Path.Combine(dir.FullName, "src", "Com.Brimedor.API.csproj")))
        {
            dir = dir.Parent;
        }
        Directory.SetCurrentDirectory(Path.Combine(dir.FullName, "src"));
        // WebApplicationFactory reads this variable, named after the program's assembly, as the
        // content root.
        Environment.SetEnvironmentVariable("ASPNETCORE_TEST_CONTENTROOT_COM_BRIMEDOR_API", Directory.GetCurrentDirectory());

        using var context = new BrimedorContext(new DbContextOptionsBuilder<BrimedorContext>().UseNpgsql(ConnectionString).Options);
        // Runs once per test run, since the whole collection shares one factory.
        context.Database.EnsureDeleted();
    }

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        builder.UseSetting("AppSettings:ConnectionString", ConnectionString);
        // the schedules run only in the tests that set them (ScheduleTests)
        builder.UseSetting("AppSettings:ScheduleSettings:Mailing", "0 0 0 1 1 *");
        builder.UseSetting("AppSettings:ScheduleSettings:Job", "0 0 0 1 1 *");
    }

    public T Db<T>(Func<BrimedorContext, T> action)
    {
        using var scope = Services.CreateScope();
        var context = scope.ServiceProvider.GetRequiredService<BrimedorContext>();
        var result = action(context);
        // Saved after the action so lambdas that change tracked entities persist.
        context.SaveChanges();
        return result;
    }
}

/// <summary>
/// Classes in the "api" collection share one ApiFactory and, as one xUnit collection, run one at a
/// time.
/// </summary>
[CollectionDefinition("api")]
public class ApiCollection : ICollectionFixture<ApiFactory>
{
}
