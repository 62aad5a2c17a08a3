// Stand-in for IBAK's SoftControl, the proprietary COM component that drives an IBAK Pioneer
// inspection camera and cannot be had here. It keeps the values set on it, one store per type
// (ids are per type), and hands the doubles back; Execute drives no device.
using System.Collections.Generic;

namespace IBAKSoftControl
{
    public interface ISoftControl
    {
        void SetStringValue(int id, string value);
        void SetIntValue(int id, int value);
        void SetDoubleValue(int id, double value);
        void GetDoubleValue(int id, ref double value);
        void Execute(int command);
    }

    public static class SoftControlFactory
    {
        public static object Create()
        {
            return new SoftControl();
        }
    }

    class SoftControl : ISoftControl
    {
        private readonly Dictionary<int, string> strings = new Dictionary<int, string>();
        private readonly Dictionary<int, int> ints = new Dictionary<int, int>();
        private readonly Dictionary<int, double> doubles = new Dictionary<int, double>();

        public void SetStringValue(int id, string value) { strings[id] = value; }

        public void SetIntValue(int id, int value) { ints[id] = value; }

        public void SetDoubleValue(int id, double value) { doubles[id] = value; }

        public void GetDoubleValue(int id, ref double value)
        {
            doubles.TryGetValue(id, out value);
        }

        public void Execute(int command) { }
    }
}
