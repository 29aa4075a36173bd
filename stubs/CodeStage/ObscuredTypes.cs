// Stand-in for CodeStage Anti-Cheat Toolkit: ObscuredInt and ObscuredFloat, value types that read and write like int and float.
namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredInt
	{
		readonly int value;

		public ObscuredInt(int value)
		{
			this.value = value;
		}

		public static implicit operator ObscuredInt(int value)
		{
			return new ObscuredInt(value);
		}

		public static implicit operator int(ObscuredInt obscured)
		{
			return obscured.value;
		}

		public static ObscuredInt operator ++(ObscuredInt obscured)
		{
			return new ObscuredInt(obscured.value + 1);
		}

		public static ObscuredInt operator --(ObscuredInt obscured)
		{
			return new ObscuredInt(obscured.value - 1);
		}

		public override string ToString()
		{
			return value.ToString();
		}
	}

	public struct ObscuredFloat
	{
		readonly float value;

		public ObscuredFloat(float value)
		{
			this.value = value;
		}

		public static implicit operator ObscuredFloat(float value)
		{
			return new ObscuredFloat(value);
		}

		public static implicit operator float(ObscuredFloat obscured)
		{
			return obscured.value;
		}

		public override string ToString()
		{
			return value.ToString();
		}
	}
}
