namespace Obsalin
{
    public class OlxUserData
    {
    }
}
