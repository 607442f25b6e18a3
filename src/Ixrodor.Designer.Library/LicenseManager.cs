namespace Ixrodor.Designer.Library
{
    public class License
    {
        static bool _isValid;
        public static bool IsValid { get{return _isValid;} private set{_isValid = value;} }
        public static bool KwikStageOnly;

        public static bool Unlock(string serialNo)
        {
            _isValid = true;
            return _isValid;
        }
    }
}
