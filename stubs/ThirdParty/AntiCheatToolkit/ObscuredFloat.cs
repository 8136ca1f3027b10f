// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredFloat: a float whose bits are kept xor-masked in memory.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredFloat
    {
        private const int CryptoKey = 230887;

        public int currentCryptoKey;
        public int hiddenValue;

        private ObscuredFloat(float value)
        {
            currentCryptoKey = CryptoKey;
            hiddenValue = BitConverter.SingleToInt32Bits(value) ^ CryptoKey;
        }

        private float Value
        {
            // Reading does no cheat check here, unlike the toolkit, whose obscured types also
            // compare against a hidden fake copy while its cheating detector runs.
            get { return BitConverter.Int32BitsToSingle(hiddenValue ^ currentCryptoKey); }
        }

        public static implicit operator ObscuredFloat(float value)
        {
            return new ObscuredFloat(value);
        }

        public static implicit operator float(ObscuredFloat value)
        {
            return value.Value;
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredFloat && ((ObscuredFloat)obj).Value.Equals(Value);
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
