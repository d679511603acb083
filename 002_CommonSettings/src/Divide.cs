/*
 * Parses and evaluates the division node of a prefix formula tree. After the leading "/", exactly
 * two operands are parsed from the remaining text, each by the first of the seven node kinds whose
 * nextIs accepts it. parse returns the unconsumed rest. evaluate divides the first operand's value
 * by the second's, and getVariableNames merges the names from both sides.
 */
using System;
using System.Collections;

namespace CommonSettings
{

	class Divide : FormulaObject
	{
		FormulaObject operand1 = null;
		FormulaObject operand2 = null;
		
		/// <summary>
		/// The first operand parsed becomes the numerator, so the prefix text "/ a b" means a
		/// divided by b.
		/// </summary>
		public String parse(String s) 
		{
			s = s.Trim();
			if(!s.StartsWith("/"))
				throw new Exception("Illegal parse of add");
			String ss = s.Substring(1);
			ss = ss.Trim();
			FormulaObject fo1 = new Add();
			FormulaObject fo2 = new Subtract();
			FormulaObject fo3 = new Multiply();
			FormulaObject fo4 = new Divide();
			FormulaObject fo5 = new Power();
			FormulaObject fo6 = new Variable();
			FormulaObject fo7 = new Value();
			
			if(fo1.nextIs(ss)) {
				ss = fo1.parse(ss);
				operand1 = fo1;
			} else if(fo2.nextIs(ss)) {
				ss = fo2.parse(ss);
				operand1 = fo2;
			} else if(fo3.nextIs(ss)) {
				ss = fo3.parse(ss);
				operand1 = fo3;
			}  else if(fo4.nextIs(ss)) {
				ss = fo4.parse(ss);
				operand1 = fo4;
			} else if(fo5.nextIs(ss)) {
				ss = fo5.parse(ss);
				operand1 = fo5;
			} else if(fo6.nextIs(ss)) {
				ss = fo6.parse(ss);
				operand1 = fo6;
			} else if(fo7.nextIs(ss)) {
				ss = fo7.parse(ss);
				operand1 = fo7;
			} else {
				if(ss.Equals(""))
					throw new Exception("Unexpected end of formula");
				throw new Exception("Unknown token during parse [" + ss[0] + "]");
			}
			ss = ss.Trim();
			
			// New candidates again, so the object already kept as operand1 is not parsed a second
			// time into operand2.
			fo1 = new Add();
			fo2 = new Subtract();
			fo3 = new Multiply();
			fo4 = new Divide();
			fo5 = new Power();
			fo6 = new Variable();
			fo7 = new Value();
			
			if(fo1.nextIs(ss)) {
				ss = fo1.parse(ss);
				operand2 = fo1;
			} else if(fo2.nextIs(ss)) {
				ss = fo2.parse(ss);
				operand2 = fo2;
			} else if(fo3.nextIs(ss)) {
				ss = fo3.parse(ss);
				operand2 = fo3;
			}  else if(fo4.nextIs(ss)) {
				ss = fo4.parse(ss);
				operand2 = fo4;
			} else if(fo5.nextIs(ss)) {
				ss = fo5.parse(ss);
				operand2 = fo5;
			} else if(fo6.nextIs(ss)) {
				ss = fo6.parse(ss);
				operand2 = fo6;
			} else if(fo7.nextIs(ss)) {
				ss = fo7.parse(ss);
				operand2 = fo7;
			} else {
				if(ss.Equals(""))
					throw new Exception("Unexpected end of formula");
				throw new Exception("Unknown token during parse [" + ss[0] + "]");
			}
			ss = ss.Trim();
			return ss;
		}
		
		public double evaluate(Hashtable variables) 
		{
			if(operand1 == null || operand2 == null)
				throw new Exception("NULL operand in Add");
			// Double division does not throw here. A zero divisor gives positive or negative
			// infinity, and 0 divided by 0 gives NaN, which flows on into any enclosing node.
			return operand1.evaluate(variables) / operand2.evaluate(variables);
		}
		
		public bool nextIs(String s) 
		{
			s = s.Trim();
			return s.StartsWith("/");
		}
		
		public ArrayList getVariableNames() 
		{
			 // Appends the second operand's names to the first operand's list, keeping duplicates
			 // such as a in "/ a a".
			 ArrayList l1 = operand1.getVariableNames();
			 ArrayList l2 = operand2.getVariableNames();
			 for(int i=0; i<l2.Count; i++) 
			 {
                  l1.Add(l2[i]);
                  
             }
			 return l1;   
		}
		
	}
		
		
	}
