/*
 * Adds a theme straight to the database and checks that the public GET /Themes returns it with a
 * positive id given by the database.
 */
using System.Net.Http.Json;
using Com.Brimedor.Domains.Dtos;
using Com.Brimedor.Domains.Entities;

namespace Com.Brimedor.API.Tests;

[Collection("api")]
public class ThemesTests(ApiFactory factory)
{
    [Fact]
    public async Task Themes_written_to_the_database_come_back_from_GET_Themes()
    {
        factory.Db(db => db.Themes.Add(new Theme { Name = "Astrophysique" }));

        var themes = await factory.CreateClient().GetFromJsonAsync<List<ThemeDto>>("/Themes");

        Assert.Contains(themes, t => t.Name == "Astrophysique" && t.Id > 0);
    }
}
