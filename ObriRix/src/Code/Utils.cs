/*
 * Wraps Android logging under one fixed tag, stamping each message with the local time of day, and
 * holds screen metrics set once at startup. Every log level passes through FormatLogMessage, whose
 * first use also writes a one-time init banner. LogException reduces a stack trace to the app's
 * own frames before logging it as an error or wtf, and TimeMethod logs how long an action took.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace ObriRix.Code
{
	public static class Utils
	{
		public static string ApplicationLogTag => "DroidApp";

		public static bool Initialized { get; private set; }

		private static double _screenDensity;
		public static double ScreenDensity {
			get => _screenDensity;
			// Write-once: a value is stored only while the field is still zero or negative, so the
			// first positive assignment sticks and later ones are ignored.
			set { if (_screenDensity <= 0) _screenDensity = value; }
		}

		private static int _screenFullWidth;
		public static int ScreenFullWidth {
			get => _screenFullWidth;
			set { if (_screenFullWidth <= 0) _screenFullWidth = value; }
		}

		private static int _screenFullHeight;
		public static int ScreenFullHeight {
			get => _screenFullHeight;
			set { if (_screenFullHeight <= 0) _screenFullHeight = value; }
		}

		/// <summary>
		/// Physical pixels divided by density, then truncated; for example, 1080 / 2.5 gives 432.
		/// </summary>
		public static int ScreenWidth => (int)(ScreenFullWidth / ScreenDensity);
		public static int ScreenHeight => (int)(ScreenFullHeight / ScreenDensity);

		private static bool FirstLog { get; set; } = true;

		private static string FormatLogMessage(string message)
		{

			if (FirstLog)
			{
				// The flag is cleared before the banner is logged because LogDebug calls back into
				// this method. The banner therefore comes before the first caller's message.
				FirstLog = false;
				LogDebug("\n\n\n - = I N I T = -\n\n");
			}
			return $"{DateTime.Now.ToString("HH:mm:ss.fff")} {message}";
		}

		public static void LogVerbose(string message, params object[] args) => LogVerbose(string.Format(message, args));

		public static void LogVerbose(string message)
		{

			Android.Util.Log.Verbose(ApplicationLogTag, FormatLogMessage(message));
		}

		public static void LogDebug(string message, params object[] args) => LogDebug(string.Format(message, args));

		public static void LogDebug(string message)
		{
			Android.Util.Log.Debug(ApplicationLogTag, FormatLogMessage(message));
		}

		public static void LogInformation(string message, params object[] args) => LogInformation(string.Format(message, args));

		public static void LogInformation(string message)
		{

			Android.Util.Log.Info(ApplicationLogTag, FormatLogMessage(message));
		}

		public static void LogError(string message, params object[] args) => LogError(string.Format(message, args));

		public static void LogError(string message)
		{

			Android.Util.Log.Error(ApplicationLogTag, FormatLogMessage(message));
		}

		public static void LogException(Exception exception, bool wtf = false)
		{
			string tabstring = "   ";
			string st = "";
			if (exception.StackTrace != null)
			{
				// Keeps only frames that contain those markers, and moves the text after "] in "
				// onto its own line.
				st = "\n" + String.Join("\n", exception.StackTrace
					.Split('\n')
						.Where(line => line.Contains("at ObriRix") || line.Contains(" at RestaurantApp"))
							.ToList()).Replace("] in ", "]\n\t   ");


				List<string> sl = st.Split('\n').ToList();
				for (int i = 0; i < sl.Count; i++)
				{
					string nl = sl[i].Trim();
					if (i > 0)
					{
						// Frame lines that start with "at" get one indent, and the location lines
						// split off above get two.
						if (!nl.Contains("at") || nl.IndexOf("at") > 0)
							nl = tabstring + nl;
						nl = tabstring + nl;
					}
					sl[i] = nl;
				}
				st = String.Join("\n", sl);
			}

			string message = String.Format("Message    : {0}\n", exception.Message)
				+ String.Format("Source     : {0}\n", exception.Source)
				+ String.Format("Stack Trace: {0}", st);

			try
			{
				if (!wtf)
					Android.Util.Log.Error(ApplicationLogTag, FormatLogMessage(message));
				else
					Android.Util.Log.Wtf(ApplicationLogTag, FormatLogMessage(message));
			}
			catch { }
		}

		public static void TimeMethod (Action method, string methodName)
		{
			var stopwatch = Stopwatch.StartNew();
			method();
			stopwatch.Stop();

			// Elapsed milliseconds, right-aligned in five columns with group separators, followed
			// by the method name.
			LogDebug("{1,5:N0}ms {0}", methodName, stopwatch.ElapsedMilliseconds);
		}
	}
}
