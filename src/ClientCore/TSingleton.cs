namespace ClientCore
{
    // A plain class made once, on first use, and shared through Singleton.
    public class TSingleton<T> where T : class, new()
    {
        private static T _singleton;

        public static T Singleton
        {
            get
            {
                if (_singleton == null)
                {
                    _singleton = new T();
                }
                return _singleton;
            }
        }
    }
}
