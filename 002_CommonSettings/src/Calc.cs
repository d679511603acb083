/*
 * Parses formulas written in prefix form, operator first and then its two operands, into a tree of
 * FormulaObject nodes, and evaluates that tree against a Hashtable of variable values. An
 * operator's parse strips its symbol. For each operand it asks fresh Add, Subtract, Multiply,
 * Divide, Power, Variable and Value instances, in that order, whether the text starts with their
 * token, lets the first match parse itself recursively, and returns whatever text it did not
 * consume. parse must run before evaluate or getVariableNames, since both walk the operands it
 * fills in; "* 2 x" with x = 3 evaluates to 6.
 */
namespace CommonSettings
{
   using System;
using System.Collections;
using System.Linq;

/// <summary>
/// Product node; both operand fields stay null until parse fills them, and each can hold a subtree
/// that is itself an operator.
/// </summary>
internal class Multiply : FormulaObject {
   private FormulaObject operand1;
   private FormulaObject operand2;

   /// <summary>
   /// Consumes "*" and exactly two operands from the front of s and returns the trimmed remainder,
   /// so parsing "* 2 3 + 1" hands back "+ 1" and leaves any trailing text for the caller to deal
   /// with.
   /// </summary>
   public string parse(String s) {
      s = s.Trim();

      // Callers are expected to have checked nextIs first; text that does not start with "*" after
      // trimming is rejected here.
      if (!s.StartsWith("*"))
         throw new Exception("Illegal parse of add");

      String remaining = s.Substring(1);
      remaining = remaining.Trim();

      // The nextIs checks look only at the first character, so this order matters just for "-". A
      // leading "-" always starts a Subtract because Value.nextIs accepts digits only, so a
      // negative number has to be written as a subtraction such as "- 0 5".
      FormulaObject add = new Add();
      FormulaObject subtract = new Subtract();
      FormulaObject multiply = new Multiply();
      FormulaObject divide = new Divide();
      FormulaObject power = new Power();
      FormulaObject variable = new Variable();
      FormulaObject value = new Value();

      if (add.nextIs(remaining)) {
         remaining = add.parse(remaining);
         operand1 = add;
      } else if (subtract.nextIs(remaining)) {
         remaining = subtract.parse(remaining);
         operand1 = subtract;
      } else if (multiply.nextIs(remaining)) {
         remaining = multiply.parse(remaining);
         operand1 = multiply;
      } else if (divide.nextIs(remaining)) {
         remaining = divide.parse(remaining);
         operand1 = divide;
      } else if (power.nextIs(remaining)) {
         remaining = power.parse(remaining);
         operand1 = power;
      } else if (variable.nextIs(remaining)) {
         remaining = variable.parse(remaining);
         operand1 = variable;
      } else if (value.nextIs(remaining)) {
         remaining = value.parse(remaining);
         operand1 = value;
      } else {
         // An empty remainder means the formula ended before this operand; otherwise the first
         // unmatched character is reported, for instance an uppercase "X", which Variable does not
         // accept.
         if (remaining.Equals(""))
            throw new Exception("Unexpected end of formula");
         else
            throw new Exception("Unknown token during parse ["
                                + remaining[0] + "]");
      }

      remaining = remaining.Trim();

      // New instances are needed because operand1 now holds one of the previous ones. Parsing the
      // second operand into that same object would overwrite its operands, or for a Variable
      // append to its name.
      add = new Add();
      subtract = new Subtract();
      multiply = new Multiply();
      divide = new Divide();
      power = new Power();
      variable = new Variable();
      value = new Value();

      if (add.nextIs(remaining)) {
         remaining = add.parse(remaining);
         operand2 = add;
      } else if (subtract.nextIs(remaining)) {
         remaining = subtract.parse(remaining);
         operand2 = subtract;
      } else if (multiply.nextIs(remaining)) {
         remaining = multiply.parse(remaining);
         operand2 = multiply;
      } else if (divide.nextIs(remaining)) {
         remaining = divide.parse(remaining);
         operand2 = divide;
      } else if (power.nextIs(remaining)) {
         remaining = power.parse(remaining);
         operand2 = power;
      } else if (variable.nextIs(remaining)) {
         remaining = variable.parse(remaining);
         operand2 = variable;
      } else if (value.nextIs(remaining)) {
         remaining = value.parse(remaining);
         operand2 = value;
      } else {
         if (remaining.Equals(""))
            throw new Exception("Unexpected end of formula");
         else
            throw new Exception("Unknown token during parse ["
                                + remaining[0] + "]");
      }

      // Unconsumed text goes back to the caller; this is how a nested operator tells its parent
      // where the parent's next operand begins.
      remaining = remaining.Trim();
      return remaining;
   }

   /// <summary>
   /// Evaluates both subtrees against the same variables table and multiplies the results; an
   /// Undefined variable exception from a leaf propagates unchanged.
   /// </summary>
   public double evaluate(Hashtable variables) {
      if (operand1 == null || operand2 == null)
         throw new Exception(
            "NULL operand in Add");

      return (operand1.evaluate(variables) * operand2.evaluate(variables));
   }

   /// <summary>
   /// Leading whitespace is ignored, so "  * 2 3" counts as a Multiply.
   /// </summary>
   public bool nextIs(String s) {
      s = s.Trim();
      return s.StartsWith("*");
   }

   /// <summary>
   /// Concatenates the operands' lists left to right without removing repeats, so "* x x" yields x
   /// twice; needs parse to have filled both operands.
   /// </summary>
   public ArrayList getVariableNames() {
      ArrayList names = operand1.getVariableNames();
      ArrayList moreNames = operand2.getVariableNames();

      for (int i = 0; i < moreNames.Count; i++) {
         names.Add(moreNames[i]);
      }

      return names;
   }
}
/// <summary>
/// Difference node built the same way as Multiply. For "- * 2 3 1" the first operand is the
/// Multiply of 2 and 3, which returns "1"; that becomes the second operand, and evaluate gives 6 -
/// 1 = 5.
/// </summary>
internal class Subtract : FormulaObject {
   private FormulaObject operand1;
   private FormulaObject operand2;

   public string parse(String s) {
      s = s.Trim();

      if (!s.StartsWith("-"))
         throw new Exception("Illegal parse of add");

      String remaining = s.Substring(1);
      remaining = remaining.Trim();

      FormulaObject add = new Add();
      FormulaObject subtract = new Subtract();
      FormulaObject multiply = new Multiply();
      FormulaObject divide = new Divide();
      FormulaObject power = new Power();
      FormulaObject variable = new Variable();
      FormulaObject value = new Value();

      if (add.nextIs(remaining)) {
         remaining = add.parse(remaining);
         operand1 = add;
      } else if (subtract.nextIs(remaining)) {
         remaining = subtract.parse(remaining);
         operand1 = subtract;
      } else if (multiply.nextIs(remaining)) {
         remaining = multiply.parse(remaining);
         operand1 = multiply;
      } else if (divide.nextIs(remaining)) {
         remaining = divide.parse(remaining);
         operand1 = divide;
      } else if (power.nextIs(remaining)) {
         remaining = power.parse(remaining);
         operand1 = power;
      } else if (variable.nextIs(remaining)) {
         remaining = variable.parse(remaining);
         operand1 = variable;
      } else if (value.nextIs(remaining)) {
         remaining = value.parse(remaining);
         operand1 = value;
      } else {
         if (remaining.Equals(""))
            throw new Exception("Unexpected end of formula");
         else
            throw new Exception("Unknown token during parse ["
                                + remaining[0] + "]");
      }

      remaining = remaining.Trim();

      add = new Add();
      subtract = new Subtract();
      multiply = new Multiply();
      divide = new Divide();
      power = new Power();
      variable = new Variable();
      value = new Value();

      if (add.nextIs(remaining)) {
         remaining = add.parse(remaining);
         operand2 = add;
      } else if (subtract.nextIs(remaining)) {
         remaining = subtract.parse(remaining);
         operand2 = subtract;
      } else if (multiply.nextIs(remaining)) {
         remaining = multiply.parse(remaining);
         operand2 = multiply;
      } else if (divide.nextIs(remaining)) {
         remaining = divide.parse(remaining);
         operand2 = divide;
      } else if (power.nextIs(remaining)) {
         remaining = power.parse(remaining);
         operand2 = power;
      } else if (variable.nextIs(remaining)) {
         remaining = variable.parse(remaining);
         operand2 = variable;
      } else if (value.nextIs(remaining)) {
         remaining = value.parse(remaining);
         operand2 = value;
      } else {
         if (remaining.Equals(""))
            throw new Exception("Unexpected end of formula");
         else
            throw new Exception("Unknown token during parse ["
                                + remaining[0] + "]");
      }

      remaining = remaining.Trim();
      return remaining;
   }

   public double evaluate(Hashtable variables) {
      if (operand1 == null || operand2 == null)
         throw new Exception(
            "NULL operand in Add");

      // The order is operand1 minus operand2, so "- 10 4" gives 6, not -6.
      return (operand1.evaluate(variables) - operand2.evaluate(variables));
   }

   public bool nextIs(String s) {
      s = s.Trim();
      return s.StartsWith("-");
   }

   public ArrayList getVariableNames() {
      ArrayList names = operand1.getVariableNames();
      ArrayList moreNames = operand2.getVariableNames();

      for (int i = 0; i < moreNames.Count; i++) {
         names.Add(moreNames[i]);
      }

      return names;
   }
}
/// <summary>
/// Exponent node built the same way as Multiply, with the first operand as the base and the second
/// as the exponent.
/// </summary>
internal class Power : FormulaObject {
   private FormulaObject operand1;
   private FormulaObject operand2;

   public string parse(String s) {
      s = s.Trim();

      if (!s.StartsWith("^"))
         throw new Exception("Illegal parse of add");

      String remaining = s.Substring(1);
      remaining = remaining.Trim();

      FormulaObject add = new Add();
      FormulaObject subtract = new Subtract();
      FormulaObject multiply = new Multiply();
      FormulaObject divide = new Divide();
      FormulaObject power = new Power();
      FormulaObject variable = new Variable();
      FormulaObject value = new Value();

      if (add.nextIs(remaining)) {
         remaining = add.parse(remaining);
         operand1 = add;
      } else if (subtract.nextIs(remaining)) {
         remaining = subtract.parse(remaining);
         operand1 = subtract;
      } else if (multiply.nextIs(remaining)) {
         remaining = multiply.parse(remaining);
         operand1 = multiply;
      } else if (divide.nextIs(remaining)) {
         remaining = divide.parse(remaining);
         operand1 = divide;
      } else if (power.nextIs(remaining)) {
         remaining = power.parse(remaining);
         operand1 = power;
      } else if (variable.nextIs(remaining)) {
         remaining = variable.parse(remaining);
         operand1 = variable;
      } else if (value.nextIs(remaining)) {
         remaining = value.parse(remaining);
         operand1 = value;
      } else {
         if (remaining.Equals(""))
            throw new Exception("Unexpected end of formula");
         else
            throw new Exception("Unknown token during parse ["
                                + remaining[0] + "]");
      }

      remaining = remaining.Trim();

      add = new Add();
      subtract = new Subtract();
      multiply = new Multiply();
      divide = new Divide();
      power = new Power();
      variable = new Variable();
      value = new Value();

      if (add.nextIs(remaining)) {
         remaining = add.parse(remaining);
         operand2 = add;
      } else if (subtract.nextIs(remaining)) {
         remaining = subtract.parse(remaining);
         operand2 = subtract;
      } else if (multiply.nextIs(remaining)) {
         remaining = multiply.parse(remaining);
         operand2 = multiply;
      } else if (divide.nextIs(remaining)) {
         remaining = divide.parse(remaining);
         operand2 = divide;
      } else if (power.nextIs(remaining)) {
         remaining = power.parse(remaining);
         operand2 = power;
      } else if (variable.nextIs(remaining)) {
         remaining = variable.parse(remaining);
         operand2 = variable;
      } else if (value.nextIs(remaining)) {
         remaining = value.parse(remaining);
         operand2 = value;
      } else {
         if (remaining.Equals(""))
            throw new Exception("Unexpected end of formula");
         else
            throw new Exception("Unknown token during parse ["
                                + remaining[0] + "]");
      }

      remaining = remaining.Trim();
      return remaining;
   }

   public double evaluate(Hashtable variables) {
      if (operand1 == null || operand2 == null)
         throw new Exception(
            "NULL operand in Add");

      // Math.Pow follows IEEE rules instead of throwing, so "^ 2 3" gives 8 while a negative base
      // with a fractional exponent gives NaN.
      return (Math.Pow(operand1.evaluate(variables), operand2.evaluate(variables)));
   }

   public bool nextIs(String s) {
      s = s.Trim();
      return s.StartsWith("^");
   }

   public ArrayList getVariableNames() {
      ArrayList names = operand1.getVariableNames();
      ArrayList moreNames = operand2.getVariableNames();

      for (int i = 0; i < moreNames.Count; i++) {
         names.Add(moreNames[i]);
      }

      return names;
   }
}
/// <summary>
/// Leaf that names a variable; the name is read during parse and looked up in the variables table
/// during evaluate.
/// </summary>
internal class Variable : FormulaObject {
   /// <summary>
   /// parse appends to this rather than assigning it, so a second parse on the same instance joins
   /// both names.
   /// </summary>
   private String variableName = "";

   public string parse(String s) {
      s = s.Trim();
      int valEnd = 0;

      // Consumes the longest run of lowercase ASCII letters and underscores; a digit or an
      // uppercase letter ends the name, so "ab1" reads as "ab" and leaves "1" for the parent
      // operator.
      while (valEnd < s.Length &&
             (s[valEnd].Equals('_')
              || s[valEnd].Equals('a') || s[valEnd].Equals('b')
              || s[valEnd].Equals('c') || s[valEnd].Equals('d')
              || s[valEnd].Equals('e') || s[valEnd].Equals('f')
              || s[valEnd].Equals('g') || s[valEnd].Equals('h')
              || s[valEnd].Equals('i') || s[valEnd].Equals('j')
              || s[valEnd].Equals('k') || s[valEnd].Equals('l')
              || s[valEnd].Equals('m') || s[valEnd].Equals('n')
              || s[valEnd].Equals('o') || s[valEnd].Equals('p')
              || s[valEnd].Equals('q') || s[valEnd].Equals('r')
              || s[valEnd].Equals('s') || s[valEnd].Equals('t')
              || s[valEnd].Equals('u') || s[valEnd].Equals('v')
              || s[valEnd].Equals('w') || s[valEnd].Equals('x')
              || s[valEnd].Equals('y') || s[valEnd].Equals('z'))
         ) {
         variableName += s[valEnd].ToString();
         valEnd++;
      }

      // Returns the trimmed text after the name, which the parent operator parses next.
      return s.Substring(valEnd).Trim();
   }

   /// <summary>
   /// The stored value must be a boxed double, because the unboxing cast fails for other types such
   /// as a boxed int; a name missing from the table raises Undefined variable.
   /// </summary>
   public double evaluate(Hashtable variables) {
      if (variables.Contains(variableName))
         return (double) variables[variableName];
      else
         throw new Exception("Undefined variable '" + variableName + "'");
   }

   /// <summary>
   /// Only a lowercase letter can start a variable. An underscore is accepted inside a name but not
   /// at its start, so such text falls through to Unknown token.
   /// </summary>
   public bool nextIs(String s) {
      s = s.Trim();
      if (s.StartsWith("a") || s.StartsWith("b") || s.StartsWith("c")
          || s.StartsWith("d") || s.StartsWith("e") || s.StartsWith("f")
          || s.StartsWith("g") || s.StartsWith("h") || s.StartsWith("i")
          || s.StartsWith("j") || s.StartsWith("k") || s.StartsWith("l")
          || s.StartsWith("m") || s.StartsWith("n") || s.StartsWith("o")
          || s.StartsWith("p") || s.StartsWith("q") || s.StartsWith("r")
          || s.StartsWith("s") || s.StartsWith("t") || s.StartsWith("u")
          || s.StartsWith("v") || s.StartsWith("w") || s.StartsWith("x")
          || s.StartsWith("y") || s.StartsWith("z")
         )
         return true;

      return false;
   }

   /// <summary>
   /// Returns a new single-element list so the parent operator can append to it without touching
   /// this node.
   /// </summary>
   public ArrayList getVariableNames() {
      return new ArrayList() {variableName};
   }
}
/// <summary>
/// Numeric literal leaf; the number is fixed at parse time and evaluate ignores the variables
/// table.
/// </summary>
internal class Value : FormulaObject {
   private double value;

   public string parse(String s) {
      s = s.Trim();
      int valEnd = 0;

      string valAsString = "";
      bool periodFound = false;

      // Collects digits and periods, so "12.5x" stops at "x" with "12.5" collected.
      while (valEnd < s.Length &&
             (s[valEnd].Equals('0')
              || s[valEnd].Equals('1') || s[valEnd].Equals('2')
              || s[valEnd].Equals('3') || s[valEnd].Equals('4')
              || s[valEnd].Equals('5') || s[valEnd].Equals('6')
              || s[valEnd].Equals('7') || s[valEnd].Equals('8')
              || s[valEnd].Equals('9') || s[valEnd].Equals('.'))
         ) {
         valAsString += s[valEnd].ToString();
         // A second period throws at once, so "1.2.3" is rejected rather than read as 1.2.
         if (s[valEnd].Equals('.')) {
            if (!periodFound)
               periodFound = true;
            else
               throw new Exception("A Value can only have one .");
         }
         valEnd++;
      }

      // double.Parse reads the collected text using the current culture's number format.
      value = double.Parse(valAsString);

      return s.Substring(valEnd).Trim();
   }

   public double evaluate(Hashtable variables) {
      return value;
   }

   /// <summary>
   /// Only a digit starts a literal, so ".5" must be written "0.5" and a leading "-" is left for
   /// Subtract.
   /// </summary>
   public bool nextIs(String s) {
      s = s.Trim();
      return (s.StartsWith("0") || s.StartsWith("1") || s.StartsWith("2")
              || s.StartsWith("3") || s.StartsWith("4") || s.StartsWith("5")
              || s.StartsWith("6") || s.StartsWith("7") || s.StartsWith("8")
              || s.StartsWith("9"));
   }

   /// <summary>
   /// A literal contributes no names, but returning an empty list still lets the parent
   /// concatenate.
   /// </summary>
   public ArrayList getVariableNames() {
      return new ArrayList();
   }
}
}
