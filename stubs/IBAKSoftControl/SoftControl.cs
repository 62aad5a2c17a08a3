// Stand-in for IBAK's SoftControl, the proprietary COM component that drives an IBAK Pioneer
// inspection camera and cannot be had here. It keeps the doubles set on it and hands them back
// (ids are per type: string 7 is not double 7); the rest drives no device.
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
        private readonly Dictionary<int, double> doubles = new Dictionary<int, double>();

        public void SetStringValue(int id, string value) { }

        public void SetIntValue(int id, int value) { }

        public void SetDoubleValue(int id, double value) { doubles[id] = value; }

        public void GetDoubleValue(int id, ref double value)
        {
            doubles.TryGetValue(id, out value);
        }

        public void Execute(int command) { }
    }
}
