namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// The outcome of a REST job. One name a value.
    /// </summary>
    public enum RestAPIResults
    {
        // from the HTTP exchange (RestAPI.GetRestResponseStatusCode)
        NoError = 0,
        NoResponse,
        RequestFailed,

        // results of the account jobs (login, register, verification code, profile)
        E_RESULT_PASSWORD_EXPIRED,
        E_RESULT_PASSWORD_POLICY,
        E_RESULT_USER_PASSWORD_ERROR,
        E_RESULT_USER_NOT_EXIST,
        E_RESULT_ACCOUNT_LOCKED,
        E_RESULT_NEED_TWO_STEP_VERIFY,
        E_RESULT_TWO_STEP_VERIFY_BIND_PHONE,
        E_RESULT_TWO_STEP_VERIFY_CODE_ERROR,
        E_RESULT_VERIFY_CODE_EXPIRED,
        E_RESULT_VERIFY_CODE_ERROR,
        E_RESULT_VERIFY_CODE_SEND_MAX,
        E_RESULT_CELLPHONE_INVALID,
        E_RESULT_TOKEN_EXPIRED,
        E_RESULT_REFRESH_TOKEN_EXPIRED,
        E_RESULT_REFRESH_TOKEN_INVALID,
        E_RESULT_VERSION_TOO_LOW,
        TWOSTEP_VERIFY,
        FORMAT_ERROR,
        PWD_FORMAT_ERROR,
        ACCOUNT_ALREADY_EXIST,
        NULL,
        APPROACH_LIMIT,
        APPROACH_SMSLIMIT,
        APPROACH_TODAY_LIMIT,
        AdministratorForbidChangeDisplayName,

        // the server's numbered error codes
        E_RESULT_ERROR_2009 = 2009,
        E_RESULT_ERROR_2018 = 2018,
        E_RESULT_ERROR_2024 = 2024,
        E_403_2035_MaxRequestTimes = 2035,
        E_RESULT_ERROR_4103 = 4103,
        E_RESULT_ERROR_4104 = 4104,
        E_RESULT_ERROR_1000004 = 1000004
    }
}
