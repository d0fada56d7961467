/*
 * Holds four set points and the rates that map to 4 mA and 20 mA output, all starting at zero.
 */
namespace DorlaTra
{
    public class OutputSettings
    {
        public float SetPoint1 = 0;
        public float SetPoint2 = 0;
        public float SetPoint3 = 0;
        public float SetPoint4 = 0;
        public float Output4mAAtRate = 0;
        public float Output20mAAtRate = 0;
        public OutputSettings() { }
    }
}
