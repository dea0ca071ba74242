// Replacement for Xabe.FFmpeg (not served here): the members that FileManager calls, running Debian's `ffmpeg`
// program (on PATH) with the parameters given, the output file last.
using System.Diagnostics;

namespace Xabe.FFmpeg
{
    public static class FFmpeg
    {
        public static Conversions Conversions { get; } = new Conversions();
    }

    public class Conversions
    {
        public IConversion New() => new Conversion();
    }

    public interface IConversion
    {
        IConversion AddParameter(string parameter);
        IConversion SetOutput(string outputPath);
        Task<IConversionResult> Start();
    }

    public interface IConversionResult
    {
        string Arguments { get; }
    }

    internal class Conversion : IConversion, IConversionResult
    {
        private readonly List<string> _parameters = new List<string>();
        private string _output;

        public string Arguments => $"-y {string.Join(" ", _parameters)} \"{_output}\"";

        public IConversion AddParameter(string parameter)
        {
            _parameters.Add(parameter);
            return this;
        }

        public IConversion SetOutput(string outputPath)
        {
            _output = outputPath;
            return this;
        }

        public async Task<IConversionResult> Start()
        {
            var startInfo = new ProcessStartInfo("ffmpeg", Arguments) { RedirectStandardError = true, RedirectStandardOutput = true };
            using var process = Process.Start(startInfo);
            var stderr = process.StandardError.ReadToEndAsync();
            await process.StandardOutput.ReadToEndAsync();
            await process.WaitForExitAsync();
            if (process.ExitCode != 0)
            {
                throw new Exception($"ffmpeg {Arguments} failed ({process.ExitCode}): {await stderr}");
            }
            return this;
        }
    }
}
