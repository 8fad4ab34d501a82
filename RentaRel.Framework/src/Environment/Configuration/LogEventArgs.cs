/*
 * Carries one log message and its severity from the bootstrapping code to subscribers such as
 * EnvNode.Log handlers.
 */
namespace RentaRel.Framework.Environment.Configuration {

using System;

public class LogEventArgs : EventArgs {
    public readonly SeverityEn Severity;
    public readonly string Message;

    public LogEventArgs(SeverityEn a_severity, string a_message) {
        Severity = a_severity;
        Message = a_message;
    }

    public enum SeverityEn {
        INFO,
        WARNING,
        ERROR
    }
}

}
