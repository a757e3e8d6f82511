/*
 * Static wrapper that forwards error, info, trace and warning messages to one NLog logger created
 * in the static constructor.
 */
using NLog;
using System;

namespace RestServer.Services.Logging
{
    public static class Logger
    {
        private static readonly NLog.Logger _logger;

        static Logger()
        {
            _logger = LogManager.GetCurrentClassLogger();
        }

        public static void Error(Exception e)
        {
            // The exception is passed as well as its full ToString text, so NLog layouts can
            // render it separately from the message.
            _logger.Error(e, e.ToString());
        }

        public static void Error(string msg)
        {
            _logger.Error(msg);
        }

        public static void Info(string msg)
        {
            _logger.Info(msg);
        }

        public static void Trace(string msg)
        {
            _logger.Trace(msg);
        }

        public static void Warn(string msg)
        {
            _logger.Warn(msg);
        }
    }
}
