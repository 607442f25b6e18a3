/*
 * Sets up NLog lazily on first use of Logger, sending every level from every logger to one file in
 * LogFilesPath. On each start, the previous log file is archived under a timestamped name.
 */
using System;
using System.IO;
using NLog;
using NLog.Layouts;
using NLog.Targets;
using NLog.Config;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Core
{
	public static class LogMan
	{
		private static NLog.Logger _logger;

		/// <summary>
		/// The static NLog logger
		/// </summary>
		public static NLog.Logger Logger
		{
			get
			{
				// The first access configures logging, so LogFilesPath must be set before Logger
				// is first read.
				if (_logger == null)
				{
					_logger = LogManager.GetCurrentClassLogger();
					StartLogger();
				}
				return _logger;
			}
		}

		private static void StartLogger(string logFilesFolder = null)
		{
			if (!logFilesFolder.IsNullOrEmpty())
				LogFilesPath = logFilesFolder;

			Directory.CreateDirectory(LogFilesPath);

			var logFilePath = Path.Combine(LogFilesPath, "IxrodorDesigner.log");

			var config = new LoggingConfiguration();

			var target = new FileTarget("logfile")
			{
				FileName = logFilePath,
				ArchiveOldFileOnStartup = true,
				ArchiveFileName = Path.Combine(LogFilesPath, @"SD ${date:format=yyyy-MM-dd HHmmss}.log"),
				ArchiveFileKind = FilePathKind.Relative,
				CreateDirs = true,
				Layout = @"${longdate}|${level:uppercase=true}|${message}${onexception:${newline}${exception:format=ToString}}"
			};

			config.AddRuleForAllLevels(target, "*");

			// Replaces any existing NLog configuration in the process, not just the rules for this
			// logger.
			LogManager.Configuration = config;
		}

		/// <summary>
		/// Logging levels to use
		/// </summary>
		public static LogLevels LogLevels { get; set; } = LogLevels.All;

		/// <summary>
		/// Directory for logs
		/// </summary>
		public static string LogFilesPath { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Ixrodor", "Designer", "Log Files");
	}
}
