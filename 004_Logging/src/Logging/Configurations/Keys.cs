namespace RenlaRa.Logging.Configurations{
    /// <summary>
    /// Names of the appSettings keys read by Provider.
    /// </summary>
    class Keys{
        internal const string LOGGING_DIR_PATH = "LoggingDirectoryPath";
        internal const string LOGGING_MAX_FILE_SIZE = "LoggingMaxFileSize";
    }
}
