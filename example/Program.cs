/*
 * Runs the app without a device: it turns the command-line flags into Scene.Options, builds the
 * scene once, then makes each line of standard input one call on Host, ImiUDPGameSearcherHelper or
 * Scene. A failing command only prints "! " and its message to standard error, and reading goes on
 * with the next line. The loop ends when input runs out or Host.quitRequested is set, and
 * Host.Quit runs in either case. Most commands that change the scene call Host.Step afterwards, so
 * their effect is processed before the next line is read.
 */
using System;
using System.Globalization;
using System.Linq;
using com.vallanix.skeleton;
using UnityEngine;

/// <summary>
/// Starts the app as Unity would, then reads commands from standard input, one a line:
///   wait SECONDS | tap PATH | back | gravity X Y | gui LABEL | pause | resume | screen | quit
///   tv add NAME PACKAGE IP PORT [refuse] | tv clear | tv call METHOD [ARGS...]
///   wifi on|off|disconnected | permission CODE | camera on|off
///   pose WIDTH HEIGHT ORIENTATION X1 Y1 ... (28 numbers a person) | pose none
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        Scene.Options options = new Scene.Options();
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--update": options.update = true; break;
                case "--test": options.test = true; break;
                case "--console": options.console = true; break;
                case "--assetBundle": options.assetBundle = true; break;
                // Flags that take a value consume the next argument by advancing i; for example
                // "--server URL --test" sets server to URL and then test.
                case "--version": options.version = int.Parse(args[++i]); break;
                case "--channelId": options.channelId = args[++i]; break;
                case "--server": options.server = args[++i]; break;
                case "--data": options.dataRoot = args[++i]; break;
                // An unknown flag ends the program with exit code 2 before anything is built.
                default: System.Console.Error.WriteLine("unknown argument " + args[i]); return 2;
            }
        }
        Scene.Build(options);

        string line;
        // Host.quitRequested is checked before each read, and a null from ReadLine means end of
        // input.
        while (!Host.quitRequested && (line = System.Console.In.ReadLine()) != null)
        {
            try
            {
                Run(line.Trim());
            }
            catch (Exception e)
            {
                System.Console.Error.WriteLine("! " + e.Message);
            }
        }
        Host.Quit();
        return 0;
    }

    /// <summary>
    /// Numbers are parsed with the invariant culture, so "9.8" reads the same under any system
    /// locale.
    /// </summary>
    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>The image size and orientation of the last pose; pose none keeps them.</summary>
    static int poseWidth, poseHeight, poseOrientation;

    static void Run(string line)
    {
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines whose first word starts with # are skipped.
        if (w.Length == 0 || w[0].StartsWith("#")) return;
        // rest is everything after the command word with its inner spaces kept, so "gui Start
        // Game" passes "Start Game" whole to Host.TapGUI.
        string rest = line.Substring(w[0].Length).Trim();
        switch (w[0])
        {
            case "wait": Host.Run(F(w[1]), true); break;
            case "tap": Host.Tap(rest); Host.Step(); break;
            case "back": Host.KeyUp(KeyCode.Escape); Host.Step(); break;
            case "gravity": Host.SetGravity(F(w[1]), F(w[2])); Host.Step(); break;
            case "gui": Host.TapGUI(rest); Host.Step(); break;
            case "pause": Host.Pause(true); break;
            case "resume": Host.Pause(false); break;
            case "screen": System.Console.Write("--- screen\n" + Host.Screen() + "---\n"); break;
            case "quit": Application.Quit(); break;
            // "on" sets both enabled and connected. "disconnected" leaves Wi-Fi enabled but not
            // connected. "off" clears both. Any other word acts like "disconnected".
            case "wifi":
                ImiUDPGameSearcherHelper.wifiEnabled = w[1] != "off";
                ImiUDPGameSearcherHelper.wifiConnected = w[1] == "on";
                break;
            case "permission": ImiUDPGameSearcherHelper.permissionCode = int.Parse(w[1]); break;
            case "camera":
                // Any word other than on removes the camera permission.
                if (w[1] == "on") Host.grantedPermissions.Add(UnityEngine.Android.Permission.Camera);
                else Host.grantedPermissions.Remove(UnityEngine.Android.Permission.Camera);
                break;
            case "tv":
                // A new box accepts connections unless a seventh word is exactly "refuse". For "tv
                // call", each argument that parses as an int is passed as an int and the rest as
                // strings, so "tv call onError 2 lost" invokes onError(2, "lost"). An unknown tv
                // subcommand does nothing, but the step below still runs.
                if (w[1] == "add")
                    ImiUDPGameSearcherHelper.boxes.Add(new ImiUDPGameSearcherHelper.TvBox { name = w[2], package = w[3], ip = w[4], port = int.Parse(w[5]), accept = w.Length < 7 || w[6] != "refuse" });
                else if (w[1] == "clear") ImiUDPGameSearcherHelper.boxes.Clear();
                else if (w[1] == "call") ImiUDPGameSearcherHelper.TvCall(w[2], w.Skip(3).Select(a => int.TryParse(a, out int n) ? (object)n : a).ToArray());
                Host.Step();
                break;
            case "pose":
                // "pose none" keeps the width, height and orientation of the last pose.
                if (w[1] != "none")
                {
                    poseWidth = int.Parse(w[1]);
                    poseHeight = int.Parse(w[2]);
                    poseOrientation = int.Parse(w[3]);
                }
                // Points start after the first four words, so a bare "pose none" gives an empty
                // array and zero people. For example, 56 numbers give 56 / 28 = 2 people. A
                // remainder beyond a multiple of 28 is not counted in num but is still passed in
                // the array.
                float[] points = w.Skip(4).Select(F).ToArray();
                Scene.SetPose(points.Length / 28, points, poseWidth, poseHeight, poseOrientation);
                break;
            // Main catches this exception and prints its message, so the loop continues.
            default: throw new ArgumentException("unknown command " + w[0]);
        }
    }
}
