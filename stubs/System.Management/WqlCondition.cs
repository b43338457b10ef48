// Part of the stand-in for Windows' WMI: reads a WQL query and evaluates its WHERE clause on one
// Win32_PnPEntity. It knows LIKE (% and _), ISA, AND, OR, parentheses and quoted strings with
// backslash escapes.
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace System.Management
{
	class WqlCondition
	{
		// A quoted string is kept with one leading quote, so that it never reads as a keyword.
		readonly List<string> tokens = new List<string>();
		readonly string text;
		int position;

		public WqlCondition(string text)
		{
			this.text = text;
			for(int i = 0; i < text.Length;) {
				char c = text[i];
				if(char.IsWhiteSpace(c)) {
					i++;
				}
				else if(c == '\'' || c == '"') {
					StringBuilder value = new StringBuilder("'");
					for(i++; i < text.Length && text[i] != c; i++) {
						if(text[i] == '\\' && i + 1 < text.Length)
							i++;
						value.Append(text[i]);
					}
					if(i >= text.Length)
						throw this.Invalid();
					i++;
					this.tokens.Add(value.ToString());
				}
				else if(char.IsLetterOrDigit(c) || c == '_' || c == '.') {
					int start = i;
					while(i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_' || text[i] == '.'))
						i++;
					this.tokens.Add(text.Substring(start, i - start));
				}
				else {
					this.tokens.Add(c.ToString());
					i++;
				}
			}
		}

		Exception Invalid()
		{
			return new FormatException("Invalid WQL: " + this.text);
		}

		public string Next()
		{
			if(this.position >= this.tokens.Count)
				throw this.Invalid();
			return this.tokens[this.position++];
		}

		bool Accept(string word)
		{
			if(this.position < this.tokens.Count && string.Equals(this.tokens[this.position], word, StringComparison.OrdinalIgnoreCase)) {
				this.position++;
				return true;
			}
			return false;
		}

		public void Expect(string word)
		{
			if(!this.Accept(word))
				throw this.Invalid();
		}

		/// <summary>
		/// Parses the rest of the query as a condition; the result tells whether an entity meets it.
		/// </summary>
		public Func<ManagementObject, bool> Parse()
		{
			Func<ManagementObject, bool> condition = this.ParseOr();
			if(this.position != this.tokens.Count)
				throw this.Invalid();
			return condition;
		}

		Func<ManagementObject, bool> ParseOr()
		{
			Func<ManagementObject, bool> left = this.ParseAnd();
			while(this.Accept("OR")) {
				Func<ManagementObject, bool> first = left, second = this.ParseAnd();
				left = entity => first(entity) || second(entity);
			}
			return left;
		}

		Func<ManagementObject, bool> ParseAnd()
		{
			Func<ManagementObject, bool> left = this.ParseComparison();
			while(this.Accept("AND")) {
				Func<ManagementObject, bool> first = left, second = this.ParseComparison();
				left = entity => first(entity) && second(entity);
			}
			return left;
		}

		Func<ManagementObject, bool> ParseComparison()
		{
			if(this.Accept("(")) {
				Func<ManagementObject, bool> inner = this.ParseOr();
				this.Expect(")");
				return inner;
			}

			// TargetInstance.Name names the Name of the entity that an event query looks at.
			string property = this.Next();
			property = property.Substring(property.LastIndexOf('.') + 1);
			bool isa = this.Accept("ISA");
			if(!isa)
				this.Expect("LIKE");
			string operand = this.Next();
			if(!operand.StartsWith("'"))
				throw this.Invalid();
			operand = operand.Substring(1);

			if(isa) {
				bool isPnPEntity = string.Equals(operand, "Win32_PnPEntity", StringComparison.OrdinalIgnoreCase);
				return entity => isPnPEntity;
			}

			StringBuilder pattern = new StringBuilder("^");
			foreach(char c in operand) {
				if(c == '%')
					pattern.Append(".*");
				else if(c == '_')
					pattern.Append(".");
				else
					pattern.Append(Regex.Escape(c.ToString()));
			}
			Regex like = new Regex(pattern.Append("$").ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline);
			return entity => {
				object value = entity[property];
				return value != null && like.IsMatch(value.ToString());
			};
		}
	}
}
