/// <summary>
/// Lazily creates one shared T on the first GetInstance or CreateSingleton call and returns it
/// afterwards. CreateSingleton never replaces an existing instance.
/// </summary>
public class CSingleton<T> where T : class, new() {

    protected static T instance;

    public static T GetInstance() {
        if (instance == default(T)) {
            CreateSingleton();
        }
        return CSingleton<T>.instance;
    }

    private static void createInstance() {
        if (CSingleton<T>.instance == default(T)) {
            CSingleton<T>.instance = new T();
        }
    }

    public static void CreateSingleton() {
        CSingleton<T>.createInstance();
    }
}
