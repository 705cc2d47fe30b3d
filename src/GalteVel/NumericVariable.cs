// Base of the float and integer variables: compares, computes and assigns any pair of them through their common numeric value.
namespace GalteVel
{
	/// <summary>
	/// Every operation goes through NumericValue as a double, so a float and an integer variable
	/// can be mixed freely. The result variable's setter decides how the double is stored.
	/// </summary>
	public abstract class NumericVariable : Variable
	{
		public abstract double NumericValue
		{
			get;
			set;
		}

		/// <summary>
		/// Comparisons write into a BoolVariable. Equal uses exact double equality, so for example
		/// 0.1 + 0.2 compared with 0.3 gives false.
		/// </summary>
		[EqualMethod]
		public void Equal(NumericVariable other, BoolVariable result)
		{
			result.BoolValue = NumericValue == other.NumericValue;
		}

		[GreaterMethod]
		public void Greater(NumericVariable other, BoolVariable result)
		{
			result.BoolValue = NumericValue > other.NumericValue;
		}

		[LessMethod]
		public void Less(NumericVariable other, BoolVariable result)
		{
			result.BoolValue = NumericValue < other.NumericValue;
		}

		[AddMethod]
		public void Add(NumericVariable second, NumericVariable result)
		{
			result.NumericValue = NumericValue + second.NumericValue;
		}

		[SubstractMethod]
		public void Substract(NumericVariable second, NumericVariable result)
		{
			result.NumericValue = NumericValue - second.NumericValue;
		}

		[MultiplyMethod]
		public void Multiply(NumericVariable second, NumericVariable result)
		{
			result.NumericValue = NumericValue * second.NumericValue;
		}

		[DivideMethod]
		public void Divide(NumericVariable second, NumericVariable result)
		{
			// The division is done on doubles, so a zero divisor produces infinity or NaN instead
			// of an exception. That value is handed to the result's setter.
			result.NumericValue = NumericValue / second.NumericValue;
		}

		[AssignValueMethod]
		public void AssignValue(NumericVariable from)
		{
			NumericValue = from.NumericValue;
		}
	}
}
