namespace RentaRel.Framework.Web.WebControls
{
  /// <summary>
  /// Kind of a message shown to the user: an error, a warning or an information. The other names are the
  /// names callers use for one of these three.
  /// </summary>
  public enum VALIDATOR_TYPE
  {
    ERROR,
    WARNING,
    INFO,

    Error = ERROR,
    ErrorMessage = ERROR,
    VALID_ERROR = ERROR,
    VALIDATION_ERROR = ERROR,
    ERROR_VALIDATOR = ERROR,
    TYPE_MESSAGE_ERROR = ERROR,
    ValidatorError = ERROR,
    VALID_ERROR_NO_EFFECT = ERROR,
    FORM_ERROR = ERROR,
    INVALID = ERROR,
    FAIL = ERROR,
    _CUSTOM = ERROR,

    Warning = WARNING,
    VALIDATION_WARNING = WARNING,
    WARNING_VALIDATOR = WARNING,
    USER = WARNING,
    RETURN_TO_USER = WARNING,

    Info = INFO,
    INFORMATION = INFO,
    Information = INFO,
    VALIDATION_INFORMATION = INFO,
    FORM_INFO = INFO,
    NOTIFICATION = INFO,
    MSG = INFO,
    SUCCESS = INFO,
    Success = INFO,
    Succeed = INFO,
    SUCCESS_VALIDATOR = INFO,
    TYPE_MESSAGE_SUCCESSFUL = INFO,
    VALID = INFO,
    VALID_SUCCESS = INFO,
    ValidatorValid = INFO,
    Ok = INFO,
    RESULT_OK = INFO
  }
}
