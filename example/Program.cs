// The example player: settings from the command line, the scenes registered, then one command per
// line of standard input until its end or "quit".
using System;
using UnityEngine;

/// <summary>
/// Turns command-line options into Scenes, Engine and Permissions settings, resets shared state and
/// starts the player. It then passes each line of standard input to Commands.Run until input ends
/// or the quit command sets Commands.Quitting. A bad option prints its message with a usage line
/// and returns exit code 2; a normal end returns 0.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        try
        {
            Boot(args);
        }
        catch (ArgumentException e)
        {
            Console.Error.WriteLine(e.Message + "\noptions: --server URL, --source resources|file|web, --lang English|Italian,"
                + " --permission granted|denied|ask, --data DIR, --link URL");
            return 2;
        }
        string line;
        while (!Commands.Quitting && (line = Console.ReadLine()) != null) Commands.Run(line);
        return 0;
    }

    /// Applies the settings, registers the scenes and starts the player at scene 0 (startup); a link
    /// is stored first, as the launcher does.
    public static void Boot(params string[] args)
    {
        string data = null, link = null;
        var language = SystemLanguage.English;
        var permission = AndroidRuntimePermissions.Permission.Granted;
        Scenes.Server = "http://127.0.0.1:8000/";
        Scenes.Source = TourManager.SourceType.resources;
        // Options come as flag and value pairs, so i steps by 2. A final flag with no value is an
        // error, and a repeated flag overrides the earlier one.
        for (int i = 0; i < args.Length; i += 2)
        {
            string value = i + 1 < args.Length ? args[i + 1] : throw new ArgumentException("no value for " + args[i]);
            switch (args[i])
            {
                // A trailing slash is ensured, so Scenes can append paths such as "lists/vr.json"
                // directly.
                case "--server": Scenes.Server = value.EndsWith("/") ? value : value + "/"; break;
                case "--source": Scenes.Source = Parse<TourManager.SourceType>(value); break;
                case "--lang": language = Parse<SystemLanguage>(value); break;
                // "ask" is mapped to the ShouldAsk member. Other values are matched to member
                // names ignoring case.
                case "--permission": permission = Parse<AndroidRuntimePermissions.Permission>(value == "ask" ? "ShouldAsk" : value); break;
                case "--data": data = value; break;
                case "--link": link = value; break;
                default: throw new ArgumentException("unknown option " + args[i]);
            }
        }
        // The resets come before registration and start, so a second Boot in the same process
        // starts clean. Engine.Reset gets null when --data is absent.
        Commands.Reset();
        Engine.Reset(data);
        Engine.SystemLanguage = language;
        Permissions.Reset();
        Permissions.Answer = permission;
        Scenes.Register();
        // The link is saved before Engine.Start, so it is already stored when the first scene is
        // built.
        if (link != null)
        {
            PlayerPrefs.SetString("DeepLinkUrl", link);
            PlayerPrefs.Save();
        }
        Engine.Start();
    }

    /// <summary>
    /// IsDefined rejects numeric strings that TryParse accepts but that name no member of T.
    /// </summary>
    static T Parse<T>(string value) where T : struct =>
        Enum.TryParse(value, true, out T result) && Enum.IsDefined(typeof(T), result)
            ? result : throw new ArgumentException("bad value " + value + " for " + typeof(T).Name);
}
