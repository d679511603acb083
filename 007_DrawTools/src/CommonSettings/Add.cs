/*
 * Parses and evaluates an addition node written in prefix form: a leading "+" followed by two
 * operands. Each operand is parsed by trying a fixed sequence of node kinds, and the first whose
 * nextIs matches consumes the text. parse returns the unconsumed remainder so an enclosing parser
 * can continue from it. evaluate adds the two operand values using the supplied variable table,
 * and getVariableNames merges both operands' names; both need a prior successful parse.
 */
namespace CommonSettings
{
	using System;
	using System.Collections;
	
	class Add : FormulaObject
	{
		FormulaObject operand1 = null;
		FormulaObject operand2 = null;

		/// <summary>
		/// Strips the "+", parses exactly two operands and returns whatever text follows them,
		/// trimmed. The result is not checked for emptiness, so the caller decides whether leftover
		/// text is an error.
		/// </summary>
		public string parse(string s) 
		{
			s = s.Trim();
			if (!s.StartsWith("+"))
				throw new Exception("Illegal parse of add");
			s = s.Substring(1);
			s= s.Trim();
		
			// The order of these candidates is the order of the nextIs tests below. When more than
			// one could match, the first in the list wins.
			FormulaObject op = new Add();
			FormulaObject op2 = new Subtract();
			FormulaObject op3 = new Multiply();
			FormulaObject op4 = new Divide();
			FormulaObject op5 = new Power();
			FormulaObject op6 = new Variable();
			FormulaObject op7 = new Value();
			
			if (op.nextIs(s)) 
			{
				s = op.parse(s);
				operand1 = op;
			} 
			else if (op2.nextIs(s)) 
			{
				s = op2.parse(s);
				operand1 = op2;
			} 
			else if (op3.nextIs(s)) 
			{
				s = op3.parse(s);
				operand1 = op3;
			} 
			else if (op4.nextIs(s)) 
			{
				s = op4.parse(s);
				operand1 = op4;
			} 
			else if (op5.nextIs(s)) 
			{
				s = op5.parse(s);
				operand1 = op5;
			} 
			else if (op6.nextIs(s)) 
			{
				s = op6.parse(s);
				operand1 = op6;
			} 
			else if (op7.nextIs(s)) 
			{
				s = op7.parse(s);
				operand1 = op7;
			} 
			else 
			{
				// If nothing matches, the error separates running out of text from an unrecognised
				// leading character.
				if (s.Equals(""))
					throw new Exception("Unexpected end of formula");
				else
					throw new Exception("Unknown token during parse [" + s[0] + "]");
			}
			s = s.Trim();

			// Fresh instances are needed here because operand1 may now point at one of the old
			// objects. Parsing that same object again would overwrite operand1's subtree.
			op = new Add();
			op2 = new Subtract();
			op3 = new Multiply();
			op4 = new Divide();
			op5 = new Power();
			op6 = new Variable();
			op7 = new Value();

			if (op.nextIs(s)) 
			{
				s = op.parse(s);
				operand2 = op;
			} 
			else if (op2.nextIs(s)) 
			{
				s = op2.parse(s);
				operand2 = op2;
			} 
			else if (op3.nextIs(s)) 
			{
				s = op3.parse(s);
				operand2 = op3;
			} 
			else if (op4.nextIs(s)) 
			{
				s = op4.parse(s);
				operand2 = op4;
			} 
			else if (op5.nextIs(s)) 
			{
				s = op5.parse(s);
				operand2 = op5;
			} 
			else if (op6.nextIs(s)) 
			{
				s = op6.parse(s);
				operand2 = op6;
			} 
			else if (op7.nextIs(s)) 
			{
				s = op7.parse(s);
				operand2 = op7;
			} 
			else 
			{
				if (s.Equals(""))
					throw new Exception("Unexpected end of formula");
				else
					throw new Exception("Unknown token during parse [" + s[0] + "]");
			}
			s = s.Trim();
			return s;
		}

		public double evaluate(Hashtable variables) 
		{
			if (operand1 == null || operand2 == null)
				throw new Exception("NULL operand in Add");
			return operand1.evaluate(variables) + operand2.evaluate(variables);
		}

		public bool nextIs(string s) 
		{
			s = s.Trim();
			return s.StartsWith("+");
		}

		public ArrayList getVariableNames() 
		{
			// Duplicates are kept, so "x" used in both operands appears twice. Calling this before
			// parse throws a NullReferenceException on the null operand.
			ArrayList list = operand1.getVariableNames();
			ArrayList list2 = operand2.getVariableNames();
			for (int i=0; i<list2.Count; i++)
				list.Add(list2[i]);
			return list;
		}
	}
}
