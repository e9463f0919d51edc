// Stand-in for the real SlimOffice, the office program that the loader starts; it is not
// rebuilt here. It only records that it was started, in SlimOffice.started beside itself.
using System;
using System.IO;
using System.Reflection;

namespace SlimOffice
{
    static class Program
    {
        static void Main()
        {
            string folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            File.WriteAllText(Path.Combine(folder, "SlimOffice.started"), DateTime.Now.ToString("o"));
        }
    }
}
