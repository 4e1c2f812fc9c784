namespace WindowsHost
{
    internal static class Program
    {
        internal static int Main(string[] args)
        {
            return 0;
        }
    }
}
