using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class TitleTests
{
    static bool Drawn<T>(int depth) where T : Texture
    {
        return GUI.drawn.Any(d => d.depth == depth && d.texture is T);
    }

    [Fact]
    public void OpeningMovieSkipsOrEndsIntoTheTitleMenu()
    {
        // Each Play boots afresh; the title scene starts about 0.15 s in.
        Game game = new Game();
        // A click in the movie's first 0.9 s does nothing: the black cover stays over it.
        game.Play("wait 0.4", "click", "wait 0.1");
        Assert.True(Drawn<Texture2D>(1) && Drawn<MovieTexture>(3) && !Drawn<Texture2D>(4));
        // After it, Return skips to the menu.
        game.Play("wait 1.2", "key Return");
        Assert.True(!Drawn<MovieTexture>(3) && Drawn<Texture2D>(4) && !Drawn<Texture2D>(1));

        string log = game.Play("wait 5");
        Assert.Contains("end of movie", log);
        Assert.True(Drawn<Texture2D>(4));

        File.Delete(game.Material("video/op.ogv"));
        game.Play("wait 0.4");
        Assert.True(Drawn<Texture2D>(4) && !Drawn<Texture2D>(1));
    }

    [Fact]
    public void StartButtonStartsTheGame()
    {
        Game game = new Game();
        File.Delete(game.Material("video/op.ogv"));
        string log = game.Play("wait 0.5", "move 100 100", "wait 0.2", "click", "move 600 180", "wait 0.2");
        Assert.DoesNotContain("scene GameMain", log);
        // Pointing at the start button clears its box in the top layer: the highlight.
        Color top = ((Texture2D)GUI.drawn.Last(d => d.depth == 4 && d.texture != null).texture).GetPixel(600, 180);
        Assert.Equal(Color.clear, top);

        log = game.Play("wait 0.5", "move 600 180", "wait 0.2", "click");
        Assert.Contains("scene GameMain", log);
        Assert.Equal("GameTitle", PlayerPrefs.GetString("from"));
    }
}
