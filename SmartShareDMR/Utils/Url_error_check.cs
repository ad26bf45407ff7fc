namespace SmartShareDMR.Utils
{
    /// <summary>
    /// The window holds one of these (url_error_check) and calls nothing on it.
    /// </summary>
    class Url_error_check
    {
    }
}
