// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredInt: an int kept xor-masked in memory.
namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredInt : System.IFormattable
    {
        private const int CryptoKey = 444444;

        public int currentCryptoKey;
        public int hiddenValue;

        private ObscuredInt(int value)
        {
            currentCryptoKey = CryptoKey;
            hiddenValue = value ^ CryptoKey;
        }

        private int Value
        {
            // No cheat check is made on read, unlike the toolkit, which compares against a fake
            // copy while its cheating detector runs.
            get { return hiddenValue ^ currentCryptoKey; }
        }

        public static implicit operator ObscuredInt(int value)
        {
            return new ObscuredInt(value);
        }

        public static implicit operator int(ObscuredInt value)
        {
            return value.Value;
        }

        public static ObscuredInt operator ++(ObscuredInt value)
        {
            return new ObscuredInt(value.Value + 1);
        }

        public static ObscuredInt operator --(ObscuredInt value)
        {
            return new ObscuredInt(value.Value - 1);
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredInt && ((ObscuredInt)obj).Value == Value;
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        public override string ToString()
        {
            return Value.ToString();
        }

        public string ToString(string format)
        {
            return Value.ToString(format);
        }

        public string ToString(string format, System.IFormatProvider provider)
        {
            return Value.ToString(format, provider);
        }
    }
}
