// Stand-in for Silverlight's System.Windows.Deployment: gives the UI thread's dispatcher.
namespace System.Windows
{
    public class Deployment : DependencyObject
    {
        static readonly Deployment current = new Deployment();
        public static Deployment Current { get { return current; } }
    }
}
