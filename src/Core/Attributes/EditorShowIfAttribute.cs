/*
 * Field attribute, repeatable per field, naming another field and a condition on its value; doOp
 * tests a value given as a string. Constructors store either one value, converted with ToString,
 * under "==" or a given op, or an int or string array under "==", leaving the other forms null.
 */
using System;

namespace JALNERO.Core.Attributes
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class EditorShowIfAttribute : Attribute
	{
		public string field;
		public string value;
		public int[] intArrayValue;
		public string[] stringArrayValue;
		public string op;
		
		public EditorShowIfAttribute(string field, object valueObj)
		{
			this.field = field;
			value = valueObj.ToString();
			op = "==";
		}
		
		public EditorShowIfAttribute(string field, string op, object valueObj)
		{
			this.field = field;
			value = valueObj.ToString();
			this.op = op;
		}

		public EditorShowIfAttribute(string field, int[] valueObj)
		{
			this.field = field;
			intArrayValue = valueObj;
			op = "==";
		}
		
		public EditorShowIfAttribute(string field, string[] valueObj)
		{
			this.field = field;
			stringArrayValue = valueObj;
			op = "==";
		}

		public bool doOp(string fieldValue)
		{
			switch (op)
			{
				case "==":
					
					// Array forms take precedence over the single value; an int match needs
					// fieldValue to parse, so "3" matches { 1, 3 } but "abc" gives false.
					if (intArrayValue != null)
					{
						if (int.TryParse(fieldValue, out int fieldValueInt))
						{
							for (int i = 0; i < intArrayValue.Length; i++)
							{
								if (intArrayValue[i] == fieldValueInt)
								{
									return true;
								}
							}
						}
						
						return false;
					}
					else if (stringArrayValue != null)
					{
						for (int i = 0; i < stringArrayValue.Length; i++)
						{
							if (stringArrayValue[i] == fieldValue)
							{
								return true;
							}
						}
						
						return false;
					}
					
					return fieldValue == value;
				case "!=":
					return fieldValue != value;
				// Any op other than "==" or "!=" never matches.
				default:
					return false;
			}
		}
	}
}
