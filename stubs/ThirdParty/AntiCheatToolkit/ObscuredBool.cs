// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredBool: a bool kept xor-masked in memory.
namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredBool
    {
        private const int CryptoKey = 215;

        public int currentCryptoKey;
        public int hiddenValue;

        private ObscuredBool(bool value)
        {
            currentCryptoKey = CryptoKey;
            hiddenValue = (value ? 1 : 0) ^ CryptoKey;
        }

        private bool Value
        {
            // This only xors the value back. Unlike the toolkit's ObscuredBool, this stub never
            // checks for tampering or alerts ObscuredCheatingDetector.
            get { return (hiddenValue ^ currentCryptoKey) != 0; }
        }

        public static implicit operator ObscuredBool(bool value)
        {
            return new ObscuredBool(value);
        }

        public static implicit operator bool(ObscuredBool value)
        {
            return value.Value;
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredBool && ((ObscuredBool)obj).Value == Value;
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }
}
