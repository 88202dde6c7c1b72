// Fills DaltaVik.TimeInfo from the sport timer stand-in and the database service stand-in, and
// prints its snapshot and the team roster. "nodb" as argument reads names from the timer only.
using System;
using System.IO;
using DaltaVik;
using Timer = DalvaVia.RalleNiaTimeClass;

namespace TimeInfoSnapshot
{
    static class Program
    {
        static void Main(string[] args)
        {
            // What the timer operator has on the console.
            Timer.Names[0] = "NORTH";
            Timer.Names[1] = "RIVER";
            Timer.Mode = "P";
            Timer.Period = 2;
            Timer.PlayClock.Set(754.5);
            Timer.PlayClock.Start();
            Timer.Score[0] = 3;
            Timer.Score[1] = 2;
            Timer.Timeouts[0] = 1;
            Timer.Fouls[1] = 4;
            Timer.AttackClock.Set(24);
            Timer.AttackShown = true;
            // Each team gets players "1" to "3". Home scores are 0, 1, 2 and guest foul totals are
            // 2, 1, 0, so the two per-player lists printed at the end show differing values.
            for (int i = 0; i < 3; i++)
            {
                Timer.Players[0].Add(new Timer.Player { Number = (i + 1).ToString(), Score = i });
                Timer.Players[1].Add(new Timer.Player { Number = (i + 1).ToString(), FoulsTotal = 2 - i });
            }
            // Only the home side gets a penalty, and only home penalties are printed.
            Timer.Penalties[0].Add(new Timer.Penalty { PlayerNumber = 2, Seconds = 95 });

            var info = new TimeInfo();
            // "nodb" skips the database service. Any other argument, or none, starts it over
            // roster.xml beside the executable.
            if (args.Length > 0 && args[0] == "nodb")
            {
                info.InitNoDB();
            }
            else
            {
                // The service is up only around Init and is closed before UpdateNow runs.
                var host = RalleNiaDataBase.DataBaseManager.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "roster.xml"));
                info.Init("FirstName", "LastName");
                host.Close();
            }
            // Called once after either init path, before any TimeInfo property is read.
            info.UpdateNow();

            Console.WriteLine($"{info.HomeName} {info.HomeScore} : {info.GuestScore} {info.GuestName}  (logos {info.HomeLogo}, {info.GuestLogo})");
            Console.WriteLine($"Period {info.Period}, play time {info.PlayTime:0.0} s, running {info.IsRunning}, playing {info.IsPlaying}, timeout {info.IsTimeout}, shootout {info.IsShootout}");
            Console.WriteLine($"Timeouts {info.HomeTimeout} / {info.GuestTimeout}, fouls {info.HomeFouls} / {info.GuestFouls}, attack {info.AtackTime:0.0} s shown {info.ShowAtackTimer}");
            Print("Home players", info.HomePlayers);
            Print("Guest players", info.GuestPlayers);
            Print("Home penalties", info.HomePenalty);
            Print("Home player scores", info.HomePlayerScore);
            Print("Guest player fouls", info.GuestPlayerFouls);
        }

        /// <summary>
        /// Prints a multi-line field with one entry per indented line. Lines are split on \n with
        /// empty ones dropped, and each tab becomes a space, so "7\tSMITH\n\n" prints as "  7
        /// SMITH". An empty string prints the title alone.
        /// </summary>
        static void Print(string title, string lines)
        {
            Console.WriteLine(title + ":");
            foreach (var line in lines.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Console.WriteLine("  " + line.Replace('\t', ' '));
            }
        }
    }
}
