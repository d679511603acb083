/*
 * Contract for formulas: parse text, evaluate with a Hashtable of variables, list variable names.
 */
using System.Collections;

namespace CommonSettings
{
	interface FormulaObject
	{
		string parse(string s);
		double evaluate(Hashtable variables);
		bool nextIs(string s);
		ArrayList getVariableNames();
	}
}
