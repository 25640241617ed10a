/*
 * An int value paired with a base value to compare against. Converting from an int sets both to
 * that int. GetDisplayString colors the value with a rich-text tag when it differs from the base.
 * For example, Variable(7, 5) shows in the positive color and Variable(3) shows as plain "3".
 */
using Vo;

namespace BeastBreaker
{
	public struct Variable
	{
		public int value;
		public int baseValue;

		public static readonly Variable NULL = new Variable( 0 );

		public Variable( int value )
		{
			this.value = value;
			this.baseValue = value;
		}

		public Variable( int value, int baseValue )
		{
			this.value = value;
			this.baseValue = baseValue;
		}

		public static implicit operator int( Variable var ) { return var.value; }
		public static implicit operator Variable( int intValue ) { return new Variable( intValue ); }

		public string GetDisplayString()
		{
			if ( value > baseValue )
			{
				return "<color=#" + VoHelp.ColorToHex( VisualSettings.I.varPositiveColor ) + ">" + value + "</color>";
			}
			else if ( value < baseValue )
			{
				return "<color=#" + VoHelp.ColorToHex( VisualSettings.I.varNegativeColor ) + ">" + value + "</color>";
			}
			else
			{
				return "" + value;
			}
		}
	}
}
