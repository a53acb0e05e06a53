/*
 * Base of the game's managers: GetInstance makes the one instance of T on first use and returns it
 * from then on.
 */
public class Singleton<T> where T : class, new()
{
    private static T instance;

    public static T GetInstance()
    {
        if (instance == null)
        {
            instance = new T();
        }
        return instance;
    }
}
