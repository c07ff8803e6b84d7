namespace ObbeVia.Shared.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class SfResources {
        
        /// <summary>
        ///   Looks up a localized string similar to Filter Operator.
        /// </summary>
        public static string Spreadsheet_FilterOperator {
            get {
                // The key string is the only link to the stored text, so it must match the
                // resource entry exactly, including case. The property name is not used for the
                // lookup.
                return ResourceManager.GetString("Spreadsheet_FilterOperator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Filter Value.
        /// </summary>
        public static string Spreadsheet_FilterValue {
            get {
                // A getter that returns this key's text, like every other getter here. Renaming
                // the property does not rename the key, and changing the key without the entry
                // loses the text.
                return ResourceManager.GetString("Spreadsheet_FilterValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Finds one text value within another (case-sensitive).
        /// </summary>
        public static string Spreadsheet_FIND {
            get {
                // FIND and FINDB have the same description but separate keys, so each can be
                // translated on its own. Merging them would tie both function entries to one
                // translation.
                return ResourceManager.GetString("Spreadsheet_FIND", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Finds one text value within another (case-sensitive).
        /// </summary>
        public static string Spreadsheet_FINDB {
            get {
                // This key is kept apart from Spreadsheet_FIND even though the text is the same,
                // so the two function entries stay independent.
                return ResourceManager.GetString("Spreadsheet_FINDB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the inverse of the F probability distribution.
        /// </summary>
        public static string Spreadsheet_FINV {
            get {
                return ResourceManager.GetString("Spreadsheet_FINV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the Fisher transformation of a specified value.
        /// </summary>
        public static string Spreadsheet_FISHER {
            get {
                return ResourceManager.GetString("Spreadsheet_FISHER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the inverse of the Fisher transformation.
        /// </summary>
        public static string Spreadsheet_FISHERINV {
            get {
                return ResourceManager.GetString("Spreadsheet_FISHERINV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rounds a number to the number of decimal places and returns the result as text.
        /// </summary>
        public static string Spreadsheet_FIXED {
            get {
                return ResourceManager.GetString("Spreadsheet_FIXED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rounds a number down, to the nearest multiple of significance.
        /// </summary>
        public static string Spreadsheet_FLOOR {
            get {
                return ResourceManager.GetString("Spreadsheet_FLOOR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Font.
        /// </summary>
        public static string Spreadsheet_Font {
            get {
                // Spreadsheet_Font, Spreadsheet_FontColor and Spreadsheet_FontSize are separate
                // labels. Each needs its own entry for every culture that is expected to show it.
                return ResourceManager.GetString("Spreadsheet_Font", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Font Color.
        /// </summary>
        public static string Spreadsheet_FontColor {
            get {
                return ResourceManager.GetString("Spreadsheet_FontColor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Font Size.
        /// </summary>
        public static string Spreadsheet_FontSize {
            get {
                return ResourceManager.GetString("Spreadsheet_FontSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Calculates a predicted value on a linear trend by using existing values.
        /// </summary>
        public static string Spreadsheet_FORECAST {
            get {
                return ResourceManager.GetString("Spreadsheet_FORECAST", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Format Cells.
        /// </summary>
        public static string Spreadsheet_FormatCells {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatCells", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Format Columns.
        /// </summary>
        public static string Spreadsheet_FormatColumns {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatColumns", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Format Rows.
        /// </summary>
        public static string Spreadsheet_FormatRows {
            get {
                return ResourceManager.GetString("Spreadsheet_FormatRows", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Formula Bar.
        /// </summary>
        public static string Spreadsheet_FormulaBar {
            get {
                return ResourceManager.GetString("Spreadsheet_FormulaBar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Formulas.
        /// </summary>
        public static string Spreadsheet_Formulas {
            get {
                return ResourceManager.GetString("Spreadsheet_Formulas", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fraction.
        /// </summary>
        public static string Spreadsheet_Fraction {
            get {
                return ResourceManager.GetString("Spreadsheet_Fraction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Function.
        /// </summary>
        public static string Spreadsheet_function {
            get {
                // The key is "Spreadsheet_function" with a lowercase "f", unlike the other label
                // keys. Writing it with a capital letter would not match this entry if the lookup
                // is case-sensitive.
                return ResourceManager.GetString("Spreadsheet_function", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the future value of an investment based on periodic, constant payments and a constant interest rate.
        /// </summary>
        public static string Spreadsheet_FV {
            get {
                return ResourceManager.GetString("Spreadsheet_FV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the future value of an initial principal after applying a series of compound interest rates.
        /// </summary>
        public static string Spreadsheet_FVSCHEDULE {
            get {
                return ResourceManager.GetString("Spreadsheet_FVSCHEDULE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the gamma distribution.
        /// </summary>
        public static string Spreadsheet_GAMMADIST {
            get {
                return ResourceManager.GetString("Spreadsheet_GAMMADIST", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the inverse of gamma cumulative distribution.
        /// </summary>
        public static string Spreadsheet_GAMMAINV {
            get {
                return ResourceManager.GetString("Spreadsheet_GAMMAINV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the natural logarithm of the gamma function, Γ(x).
        /// </summary>
        public static string Spreadsheet_GAMMALN {
            get {
                return ResourceManager.GetString("Spreadsheet_GAMMALN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the greatest common divisor.
        /// </summary>
        public static string Spreadsheet_GCD {
            get {
                return ResourceManager.GetString("Spreadsheet_GCD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to General.
        /// </summary>
        public static string Spreadsheet_General {
            get {
                return ResourceManager.GetString("Spreadsheet_General", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the geometric mean of an array or range of positive data.
        /// </summary>
        public static string Spreadsheet_GEOMEAN {
            get {
                return ResourceManager.GetString("Spreadsheet_GEOMEAN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Georgia.
        /// </summary>
        public static string Spreadsheet_Georgia {
            get {
                // The text for this key is a font name. It is still looked up per culture, so any
                // culture's entry can replace it.
                return ResourceManager.GetString("Spreadsheet_Georgia", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns 1 if number ≥ step; returns 0 (zero) otherwise.
        /// </summary>
        public static string Spreadsheet_GESTEP {
            get {
                return ResourceManager.GetString("Spreadsheet_GESTEP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Greater Than.
        /// </summary>
        public static string Spreadsheet_GreaterThan {
            get {
                return ResourceManager.GetString("Spreadsheet_GreaterThan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Greater Than or Equal To.
        /// </summary>
        public static string Spreadsheet_GreaterThanOrEqual {
            get {
                return ResourceManager.GetString("Spreadsheet_GreaterThanOrEqual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns values along an exponential trend.
        /// </summary>
        public static string Spreadsheet_GROWTH {
            get {
                return ResourceManager.GetString("Spreadsheet_GROWTH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the harmonic mean of a data set.
        /// </summary>
        public static string Spreadsheet_HARMEAN {
            get {
                return ResourceManager.GetString("Spreadsheet_HARMEAN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Converts a hexadecimal number to binary.
        /// </summary>
        public static string Spreadsheet_HEX2BIN {
            get {
                return ResourceManager.GetString("Spreadsheet_HEX2BIN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Converts a hexadecimal number to decimal.
        /// </summary>
        public static string Spreadsheet_HEX2DEC {
            get {
                return ResourceManager.GetString("Spreadsheet_HEX2DEC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Converts a hexadecimal number to octal.
        /// </summary>
        public static string Spreadsheet_HEX2OCT {
            get {
                return ResourceManager.GetString("Spreadsheet_HEX2OCT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hide.
        /// </summary>
        public static string Spreadsheet_Hide {
            get {
                return ResourceManager.GetString("Spreadsheet_Hide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hide Gridlines.
        /// </summary>
        public static string Spreadsheet_HideGridlines {
            get {
                return ResourceManager.GetString("Spreadsheet_HideGridlines", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Searches for a value in the top row of a table or an array of values and returns the value in the same column from a row you specify.
        /// </summary>
        public static string Spreadsheet_HLOOKUP {
            get {
                return ResourceManager.GetString("Spreadsheet_HLOOKUP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Home.
        /// </summary>
        public static string Spreadsheet_Home {
            get {
                return ResourceManager.GetString("Spreadsheet_Home", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Horizontal Alignment.
        /// </summary>
        public static string Spreadsheet_HorizontalAlignment {
            get {
                return ResourceManager.GetString("Spreadsheet_HorizontalAlignment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Horizontal Borders.
        /// </summary>
        public static string Spreadsheet_HorizontalBorders {
            get {
                return ResourceManager.GetString("Spreadsheet_HorizontalBorders", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the hour component of a time value.
        /// </summary>
        public static string Spreadsheet_HOUR {
            get {
                return ResourceManager.GetString("Spreadsheet_HOUR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hyperlink.
        /// </summary>
        public static string Spreadsheet_Hyperlink {
            get {
                // Spreadsheet_Hyperlink is the label, while Spreadsheet_HYPERLINKFormula holds the
                // function description. The two differ only by the "Formula" suffix.
                return ResourceManager.GetString("Spreadsheet_Hyperlink", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Creates a shortcut or jump that opens a document stored on a network server, an intranet, or the Internet.
        /// </summary>
        public static string Spreadsheet_HYPERLINKFormula {
            get {
                // The "Formula" suffix keeps this function description apart from the
                // Spreadsheet_Hyperlink label key.
                return ResourceManager.GetString("Spreadsheet_HYPERLINKFormula", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the hypergeometric distribution.
        /// </summary>
        public static string Spreadsheet_HYPGEOMDIST {
            get {
                return ResourceManager.GetString("Spreadsheet_HYPGEOMDIST", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to If a condition is TRUE, returns one value. If the condition is FALSE, returns another value.
        /// </summary>
        public static string Spreadsheet_IF {
            get {
                return ResourceManager.GetString("Spreadsheet_IF", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns a value you specify if a formula evaluates to an error; otherwise, returns the result of the formula.
        /// </summary>
        public static string Spreadsheet_IFERROR {
            get {
                return ResourceManager.GetString("Spreadsheet_IFERROR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Evaluates multiple conditions and returns a value that corresponds to the first condition that evaluates to true.
        /// </summary>
        public static string Spreadsheet_IFS {
            get {
                return ResourceManager.GetString("Spreadsheet_IFS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the absolute value of a complex number.
        /// </summary>
        public static string Spreadsheet_IMABS {
            get {
                return ResourceManager.GetString("Spreadsheet_IMABS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Image.
        /// </summary>
        public static string Spreadsheet_Image {
            get {
                return ResourceManager.GetString("Spreadsheet_Image", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the imaginary coefficient of a complex number.
        /// </summary>
        public static string Spreadsheet_IMAGINARY {
            get {
                return ResourceManager.GetString("Spreadsheet_IMAGINARY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the argument theta, an angle expressed in radians.
        /// </summary>
        public static string Spreadsheet_IMARGUMENT {
            get {
                return ResourceManager.GetString("Spreadsheet_IMARGUMENT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the complex conjugate of a complex number.
        /// </summary>
        public static string Spreadsheet_IMCONJUGATE {
            get {
                return ResourceManager.GetString("Spreadsheet_IMCONJUGATE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the cosine of a complex number.
        /// </summary>
        public static string Spreadsheet_IMCOS {
            get {
                return ResourceManager.GetString("Spreadsheet_IMCOS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the quotient of two complex numbers.
        /// </summary>
        public static string Spreadsheet_IMDIV {
            get {
                return ResourceManager.GetString("Spreadsheet_IMDIV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the exponential e raised to the power of a complex number.
        /// </summary>
        public static string Spreadsheet_IMEXP {
            get {
                return ResourceManager.GetString("Spreadsheet_IMEXP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the natural logarithm of a complex number.
        /// </summary>
        public static string Spreadsheet_IMLN {
            get {
                return ResourceManager.GetString("Spreadsheet_IMLN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the base-10 logarithm of a complex number.
        /// </summary>
        public static string Spreadsheet_IMLOG10 {
            get {
                return ResourceManager.GetString("Spreadsheet_IMLOG10", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the base-2 logarithm of a complex number.
        /// </summary>
        public static string Spreadsheet_IMLOG2 {
            get {
                return ResourceManager.GetString("Spreadsheet_IMLOG2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Impact.
        /// </summary>
        public static string Spreadsheet_Impact {
            get {
                return ResourceManager.GetString("Spreadsheet_Impact", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns a complex number raised to an integer power.
        /// </summary>
        public static string Spreadsheet_IMPOWER {
            get {
                return ResourceManager.GetString("Spreadsheet_IMPOWER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the product of 1 to 30 complex numbers.
        /// </summary>
        public static string Spreadsheet_IMPRODUCT {
            get {
                // The described limit of 1 to 30 complex numbers lives only in the stored text.
                // Nothing in this getter enforces it.
                return ResourceManager.GetString("Spreadsheet_IMPRODUCT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the real coefficient of a complex number.
        /// </summary>
        public static string Spreadsheet_IMREAL {
            get {
                return ResourceManager.GetString("Spreadsheet_IMREAL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the sine of a complex number.
        /// </summary>
        public static string Spreadsheet_IMSIN {
            get {
                return ResourceManager.GetString("Spreadsheet_IMSIN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the square root of a complex number.
        /// </summary>
        public static string Spreadsheet_IMSQRT {
            get {
                return ResourceManager.GetString("Spreadsheet_IMSQRT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the difference of two complex numbers.
        /// </summary>
        public static string Spreadsheet_IMSUB {
            get {
                return ResourceManager.GetString("Spreadsheet_IMSUB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the sum of complex numbers.
        /// </summary>
        public static string Spreadsheet_IMSUM {
            get {
                return ResourceManager.GetString("Spreadsheet_IMSUM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Incorrect password. Re-enter or cancel password.
        /// </summary>
        public static string Spreadsheet_IncorrectPassword {
            get {
                // Spreadsheet_IncorrectPassword and Spreadsheet_InvalidPassword are different keys
                // with different texts. They are not interchangeable.
                return ResourceManager.GetString("Spreadsheet_IncorrectPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Uses an index to choose a value from a reference or array.
        /// </summary>
        public static string Spreadsheet_INDEX {
            get {
                return ResourceManager.GetString("Spreadsheet_INDEX", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns a cell reference specified by a text string.
        /// </summary>
        public static string Spreadsheet_INDIRECT {
            get {
                return ResourceManager.GetString("Spreadsheet_INDIRECT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns information about the current operating environment.
        /// </summary>
        public static string Spreadsheet_INFO {
            get {
                return ResourceManager.GetString("Spreadsheet_INFO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insert.
        /// </summary>
        public static string Spreadsheet_Insert {
            get {
                return ResourceManager.GetString("Spreadsheet_Insert", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insert Columns.
        /// </summary>
        public static string Spreadsheet_InsertColumns {
            get {
                return ResourceManager.GetString("Spreadsheet_InsertColumns", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insert Function.
        /// </summary>
        public static string Spreadsheet_InsertFunction {
            get {
                return ResourceManager.GetString("Spreadsheet_InsertFunction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insert Hyperlinks.
        /// </summary>
        public static string Spreadsheet_InsertHyperlinks {
            get {
                return ResourceManager.GetString("Spreadsheet_InsertHyperlinks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insert Left.
        /// </summary>
        public static string Spreadsheet_InsertLeft {
            get {
                return ResourceManager.GetString("Spreadsheet_InsertLeft", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insert Link.
        /// </summary>
        public static string Spreadsheet_InsertLink {
            get {
                return ResourceManager.GetString("Spreadsheet_InsertLink", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insert Right.
        /// </summary>
        public static string Spreadsheet_InsertRight {
            get {
                return ResourceManager.GetString("Spreadsheet_InsertRight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insert Rows.
        /// </summary>
        public static string Spreadsheet_InsertRows {
            get {
                return ResourceManager.GetString("Spreadsheet_InsertRows", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insert Rows Above.
        /// </summary>
        public static string Spreadsheet_InsertRowsAbove {
            get {
                return ResourceManager.GetString("Spreadsheet_InsertRowsAbove", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insert Rows Below.
        /// </summary>
        public static string Spreadsheet_InsertRowsBelow {
            get {
                return ResourceManager.GetString("Spreadsheet_InsertRowsBelow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Inside Borders.
        /// </summary>
        public static string Spreadsheet_InsideBorders {
            get {
                return ResourceManager.GetString("Spreadsheet_InsideBorders", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rounds a number down to the nearest integer.
        /// </summary>
        public static string Spreadsheet_INT {
            get {
                return ResourceManager.GetString("Spreadsheet_INT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Calculates the point at which a line will intersect the y-axis by using existing x-values and y-values.
        /// </summary>
        public static string Spreadsheet_INTERCEPT {
            get {
                return ResourceManager.GetString("Spreadsheet_INTERCEPT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the interest rate for a fully invested security.
        /// </summary>
        public static string Spreadsheet_INTRATE {
            get {
                return ResourceManager.GetString("Spreadsheet_INTRATE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File name must not contain any of the following characters: \ / : * ? &quot; &lt; &gt; |.
        /// </summary>
        public static string Spreadsheet_InvalidFileNameMessage {
            get {
                // The list of disallowed file-name characters exists here only as display text.
                // This getter does no validation, so changing the list changes the message, not
                // the check.
                return ResourceManager.GetString("Spreadsheet_InvalidFileNameMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The address you entered is not valid.
        /// </summary>
        public static string Spreadsheet_InvalidLinkAddress {
            get {
                return ResourceManager.GetString("Spreadsheet_InvalidLinkAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The name you entered is not valid.
        /// </summary>
        public static string Spreadsheet_InvalidNameRule1 {
            get {
                // Spreadsheet_InvalidNameRule1 to Spreadsheet_InvalidNameRule3 are numbered
                // separately, so each rule can be shown or translated alone. Renumbering them
                // changes which text each key returns.
                return ResourceManager.GetString("Spreadsheet_InvalidNameRule1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A name can contain only letters, numbers, periods, underscores, and backslashes.
        /// </summary>
        public static string Spreadsheet_InvalidNameRule2 {
            get {
                // The characters listed in this rule are only message text. This getter does not
                // check them.
                return ResourceManager.GetString("Spreadsheet_InvalidNameRule2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A name must begin with a letter or underscore.
        /// </summary>
        public static string Spreadsheet_InvalidNameRule3 {
            get {
                // The leading-character rule is only message text here. This getter does no check.
                return ResourceManager.GetString("Spreadsheet_InvalidNameRule3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A name can contain only letters, numbers, underscores, periods, and backslashes, and cannot contain spaces.
        /// </summary>
        public static string Spreadsheet_InvalidNameSyntax {
            get {
                // Spreadsheet_InvalidNameSyntax repeats the rule 2 wording and adds the no-spaces
                // rule. It is a separate key, so editing one text does not update the other.
                return ResourceManager.GetString("Spreadsheet_InvalidNameSyntax", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid password.
        /// </summary>
        public static string Spreadsheet_InvalidPassword {
            get {
                return ResourceManager.GetString("Spreadsheet_InvalidPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The reference is not valid.
        /// </summary>
        public static string Spreadsheet_InvalidRangeFormat {
            get {
                return ResourceManager.GetString("Spreadsheet_InvalidRangeFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the interest payment for a given period of an investment based on periodic, constant payments and a constant interest rate.
        /// </summary>
        public static string Spreadsheet_IPMT {
            get {
                return ResourceManager.GetString("Spreadsheet_IPMT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the internal rate of return for a series of cash flows.
        /// </summary>
        public static string Spreadsheet_IRR {
            get {
                return ResourceManager.GetString("Spreadsheet_IRR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns TRUE if the value is blank.
        /// </summary>
        public static string Spreadsheet_ISBLANK {
            get {
                return ResourceManager.GetString("Spreadsheet_ISBLANK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns TRUE if the value is an error value other than #N/A.
        /// </summary>
        public static string Spreadsheet_ISERR {
            get {
                return ResourceManager.GetString("Spreadsheet_ISERR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns TRUE if the value is an error value.
        /// </summary>
        public static string Spreadsheet_ISERROR {
            get {
                return ResourceManager.GetString("Spreadsheet_ISERROR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns TRUE if the number is even.
        /// </summary>
        public static string Spreadsheet_ISEVEN {
            get {
                return ResourceManager.GetString("Spreadsheet_ISEVEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns TRUE if the value is a logical value.
        /// </summary>
        public static string Spreadsheet_ISLOGICAL {
            get {
                return ResourceManager.GetString("Spreadsheet_ISLOGICAL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns TRUE if the value is the #N/A error value.
        /// </summary>
        public static string Spreadsheet_ISNA {
            get {
                return ResourceManager.GetString("Spreadsheet_ISNA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns TRUE if the value is not text.
        /// </summary>
        public static string Spreadsheet_ISNONTEXT {
            get {
                return ResourceManager.GetString("Spreadsheet_ISNONTEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns TRUE if the value is a number.
        /// </summary>
        public static string Spreadsheet_ISNUMBER {
            get {
                return ResourceManager.GetString("Spreadsheet_ISNUMBER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns TRUE if the number is odd.
        /// </summary>
        public static string Spreadsheet_ISODD {
            get {
                return ResourceManager.GetString("Spreadsheet_ISODD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Calculates the interest paid during a specific period of an investment.
        /// </summary>
        public static string Spreadsheet_ISPMT {
            get {
                return ResourceManager.GetString("Spreadsheet_ISPMT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns TRUE if the value is a reference.
        /// </summary>
        public static string Spreadsheet_ISREF {
            get {
                return ResourceManager.GetString("Spreadsheet_ISREF", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns TRUE if the value is text.
        /// </summary>
        public static string Spreadsheet_ISTEXT {
            get {
                return ResourceManager.GetString("Spreadsheet_ISTEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Italic.
        /// </summary>
        public static string Spreadsheet_Italic {
            get {
                return ResourceManager.GetString("Spreadsheet_Italic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Keep Source Format.
        /// </summary>
        public static string Spreadsheet_KeepSourceFormat {
            get {
                // Spreadsheet_KeepSourceFormat, Spreadsheet_KeepTextOnly and
                // Spreadsheet_MergeFormat are paste-option labels that are looked up
                // independently.
                return ResourceManager.GetString("Spreadsheet_KeepSourceFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Keep Text Only.
        /// </summary>
        public static string Spreadsheet_KeepTextOnly {
            get {
                return ResourceManager.GetString("Spreadsheet_KeepTextOnly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the kurtosis of a data set.
        /// </summary>
        public static string Spreadsheet_KURT {
            get {
                return ResourceManager.GetString("Spreadsheet_KURT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Defines a name representing a calculation that can be resolved from the formula location.
        /// </summary>
        public static string Spreadsheet_LAMBDA {
            get {
                return ResourceManager.GetString("Spreadsheet_LAMBDA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the k-th largest value in a data set.
        /// </summary>
        public static string Spreadsheet_LARGE {
            get {
                return ResourceManager.GetString("Spreadsheet_LARGE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Last Month.
        /// </summary>
        public static string Spreadsheet_LastMonth {
            get {
                return ResourceManager.GetString("Spreadsheet_LastMonth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Last Quarter.
        /// </summary>
        public static string Spreadsheet_LastQuarter {
            get {
                return ResourceManager.GetString("Spreadsheet_LastQuarter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Last Week.
        /// </summary>
        public static string Spreadsheet_LastWeek {
            get {
                return ResourceManager.GetString("Spreadsheet_LastWeek", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Last Year.
        /// </summary>
        public static string Spreadsheet_LastYear {
            get {
                return ResourceManager.GetString("Spreadsheet_LastYear", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the least common multiple.
        /// </summary>
        public static string Spreadsheet_LCM {
            get {
                return ResourceManager.GetString("Spreadsheet_LCM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the leftmost characters from a text value.
        /// </summary>
        public static string Spreadsheet_LEFT {
            get {
                // Spreadsheet_LEFT/LEFTB, LEN/LENB and MID/MIDB come in pairs with separate keys.
                // In the MID pair the two descriptions differ, so the keys must not be swapped.
                return ResourceManager.GetString("Spreadsheet_LEFT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the leftmost characters from a text value.
        /// </summary>
        public static string Spreadsheet_LEFTB {
            get {
                return ResourceManager.GetString("Spreadsheet_LEFTB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Left Border.
        /// </summary>
        public static string Spreadsheet_LeftBorder {
            get {
                return ResourceManager.GetString("Spreadsheet_LeftBorder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the number of characters in a text string.
        /// </summary>
        public static string Spreadsheet_LEN {
            get {
                // This key shares its description text with Spreadsheet_LENB, but the two entries
                // are stored and translated separately.
                return ResourceManager.GetString("Spreadsheet_LEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the number of characters in a text string.
        /// </summary>
        public static string Spreadsheet_LENB {
            get {
                return ResourceManager.GetString("Spreadsheet_LENB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Less Than.
        /// </summary>
        public static string Spreadsheet_LessThan {
            get {
                return ResourceManager.GetString("Spreadsheet_LessThan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Less Than or Equal To.
        /// </summary>
        public static string Spreadsheet_LessThanOrEqual {
            get {
                return ResourceManager.GetString("Spreadsheet_LessThanOrEqual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Defines a name that calculates a result within a sequence of variables.
        /// </summary>
        public static string Spreadsheet_LET {
            get {
                return ResourceManager.GetString("Spreadsheet_LET", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Link.
        /// </summary>
        public static string Spreadsheet_Link {
            get {
                return ResourceManager.GetString("Spreadsheet_Link", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to open the link.
        /// </summary>
        public static string Spreadsheet_LinkOpenFailed {
            get {
                return ResourceManager.GetString("Spreadsheet_LinkOpenFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reference not set.
        /// </summary>
        public static string Spreadsheet_LinkReferenceMissing {
            get {
                return ResourceManager.GetString("Spreadsheet_LinkReferenceMissing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the natural logarithm of a number. Natural logarithms are based on the constant e (2.71828182845904).
        /// </summary>
        public static string Spreadsheet_LN {
            get {
                // The constant e appears here only inside the stored description. Nothing in this
                // getter computes it.
                return ResourceManager.GetString("Spreadsheet_LN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the logarithm of a number to the specified base.
        /// </summary>
        public static string Spreadsheet_LOG {
            get {
                return ResourceManager.GetString("Spreadsheet_LOG", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the base-10 logarithm of a number.
        /// </summary>
        public static string Spreadsheet_LOG10 {
            get {
                return ResourceManager.GetString("Spreadsheet_LOG10", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the parameters of an exponential trend.
        /// </summary>
        public static string Spreadsheet_LOGEST {
            get {
                return ResourceManager.GetString("Spreadsheet_LOGEST", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the inverse of the lognormal cumulative distribution function.
        /// </summary>
        public static string Spreadsheet_LOGINV {
            get {
                return ResourceManager.GetString("Spreadsheet_LOGINV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the cumulative lognormal distribution.
        /// </summary>
        public static string Spreadsheet_LOGNORMDIST {
            get {
                return ResourceManager.GetString("Spreadsheet_LOGNORMDIST", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Long Date.
        /// </summary>
        public static string Spreadsheet_LongDate {
            get {
                return ResourceManager.GetString("Spreadsheet_LongDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Searches for values that correspond to a key using a one-dimensional array, range, or a two-dimensional byrow vector array.
        /// </summary>
        public static string Spreadsheet_LOOKUP {
            get {
                return ResourceManager.GetString("Spreadsheet_LOOKUP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Converts text to lowercase.
        /// </summary>
        public static string Spreadsheet_LOWER {
            get {
                return ResourceManager.GetString("Spreadsheet_LOWER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Manage Names.
        /// </summary>
        public static string Spreadsheet_ManageNames {
            get {
                return ResourceManager.GetString("Spreadsheet_ManageNames", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Manage Protection.
        /// </summary>
        public static string Spreadsheet_ManageProtection {
            get {
                return ResourceManager.GetString("Spreadsheet_ManageProtection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Manual.
        /// </summary>
        public static string Spreadsheet_Manual {
            get {
                return ResourceManager.GetString("Spreadsheet_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the relative position of an item in an array that matches a specified value in a specified order.
        /// </summary>
        public static string Spreadsheet_MATCH {
            get {
                return ResourceManager.GetString("Spreadsheet_MATCH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Match Case.
        /// </summary>
        public static string Spreadsheet_MatchCase {
            get {
                return ResourceManager.GetString("Spreadsheet_MatchCase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the largest value in a set of values.
        /// </summary>
        public static string Spreadsheet_MAX {
            get {
                return ResourceManager.GetString("Spreadsheet_MAX", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the maximum value in a list of arguments, including numbers, text, and logical values.
        /// </summary>
        public static string Spreadsheet_MAXA {
            get {
                return ResourceManager.GetString("Spreadsheet_MAXA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the maximum value among cells specified by a given set of criteria.
        /// </summary>
        public static string Spreadsheet_MAXIFS {
            get {
                return ResourceManager.GetString("Spreadsheet_MAXIFS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the matrix determinant of an array.
        /// </summary>
        public static string Spreadsheet_MDETERM {
            get {
                return ResourceManager.GetString("Spreadsheet_MDETERM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the median of the given numbers.
        /// </summary>
        public static string Spreadsheet_MEDIAN {
            get {
                return ResourceManager.GetString("Spreadsheet_MEDIAN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Medium.
        /// </summary>
        public static string Spreadsheet_Medium {
            get {
                return ResourceManager.GetString("Spreadsheet_Medium", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Merge Across.
        /// </summary>
        public static string Spreadsheet_MergeAcross {
            get {
                return ResourceManager.GetString("Spreadsheet_MergeAcross", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Merge Cell.
        /// </summary>
        public static string Spreadsheet_MergeCell {
            get {
                return ResourceManager.GetString("Spreadsheet_MergeCell", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Only the top-left value is kept and other values are discarded. Do you want to continue?.
        /// </summary>
        public static string Spreadsheet_MergeCellDialog {
            get {
                // The question mark after "continue" followed by a period is part of the stored
                // text as returned. Edits belong in the resource entry, not in this getter.
                return ResourceManager.GetString("Spreadsheet_MergeCellDialog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Merge Cells.
        /// </summary>
        public static string Spreadsheet_MergeCells {
            get {
                return ResourceManager.GetString("Spreadsheet_MergeCells", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Merge cells with the same size.
        /// </summary>
        public static string Spreadsheet_MergeCellSize {
            get {
                return ResourceManager.GetString("Spreadsheet_MergeCellSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Merge &amp; Center.
        /// </summary>
        public static string Spreadsheet_MergeCenter {
            get {
                return ResourceManager.GetString("Spreadsheet_MergeCenter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Merge Format.
        /// </summary>
        public static string Spreadsheet_MergeFormat {
            get {
                return ResourceManager.GetString("Spreadsheet_MergeFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft Excel.
        /// </summary>
        public static string Spreadsheet_MicrosoftExcel {
            get {
                // Spreadsheet_MicrosoftExcel and Spreadsheet_MicrosoftExcel972003 are separate
                // format labels. They differ only in the trailing digits of the key.
                return ResourceManager.GetString("Spreadsheet_MicrosoftExcel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft Excel 97-2003.
        /// </summary>
        public static string Spreadsheet_MicrosoftExcel972003 {
            get {
                return ResourceManager.GetString("Spreadsheet_MicrosoftExcel972003", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns a specific number of characters from a text string starting at the position you specify.
        /// </summary>
        public static string Spreadsheet_MID {
            get {
                return ResourceManager.GetString("Spreadsheet_MID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the characters from the middle of a text string, given a starting position and length.
        /// </summary>
        public static string Spreadsheet_MIDB {
            get {
                return ResourceManager.GetString("Spreadsheet_MIDB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the smallest value in a set of values.
        /// </summary>
        public static string Spreadsheet_MIN {
            get {
                return ResourceManager.GetString("Spreadsheet_MIN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the minimum value in a list of arguments, including numbers, text, and logical values.
        /// </summary>
        public static string Spreadsheet_MINA {
            get {
                return ResourceManager.GetString("Spreadsheet_MINA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the minimum value among cells specified by a given set of criteria.
        /// </summary>
        public static string Spreadsheet_MINIFS {
            get {
                return ResourceManager.GetString("Spreadsheet_MINIFS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the minute component of a time value.
        /// </summary>
        public static string Spreadsheet_MINUTE {
            get {
                return ResourceManager.GetString("Spreadsheet_MINUTE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the matrix inverse of an array.
        /// </summary>
        public static string Spreadsheet_MINVERSE {
            get {
                return ResourceManager.GetString("Spreadsheet_MINVERSE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the internal rate of return where positive and negative cash flows are financed at different rates.
        /// </summary>
        public static string Spreadsheet_MIRR {
            get {
                return ResourceManager.GetString("Spreadsheet_MIRR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the matrix product of two arrays.
        /// </summary>
        public static string Spreadsheet_MMULT {
            get {
                return ResourceManager.GetString("Spreadsheet_MMULT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the remainder after a number is divided by a divisor.
        /// </summary>
        public static string Spreadsheet_MOD {
            get {
                return ResourceManager.GetString("Spreadsheet_MOD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the most frequently occurring value in a set of values.
        /// </summary>
        public static string Spreadsheet_MODE {
            get {
                return ResourceManager.GetString("Spreadsheet_MODE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the month component of a datetime value.
        /// </summary>
        public static string Spreadsheet_MONTH {
            get {
                return ResourceManager.GetString("Spreadsheet_MONTH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Move Left.
        /// </summary>
        public static string Spreadsheet_MoveLeft {
            get {
                return ResourceManager.GetString("Spreadsheet_MoveLeft", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Move Right.
        /// </summary>
        public static string Spreadsheet_MoveRight {
            get {
                return ResourceManager.GetString("Spreadsheet_MoveRight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rounds a given number to the desired multiple.
        /// </summary>
        public static string Spreadsheet_MROUND {
            get {
                return ResourceManager.GetString("Spreadsheet_MROUND", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the ratio of the factorial of a sum of values to the product of factorials.
        /// </summary>
        public static string Spreadsheet_MULTINOMIAL {
            get {
                return ResourceManager.GetString("Spreadsheet_MULTINOMIAL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Multiple cell ranges are not supported. Please select a single range and try again.
        /// </summary>
        public static string Spreadsheet_MultiRange {
            get {
                return ResourceManager.GetString("Spreadsheet_MultiRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the value of an object converted to a number.
        /// </summary>
        public static string Spreadsheet_N {
            get {
                return ResourceManager.GetString("Spreadsheet_N", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the error value #N/A.
        /// </summary>
        public static string Spreadsheet_NA {
            get {
                return ResourceManager.GetString("Spreadsheet_NA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sheet-level name.
        /// </summary>
        public static string Spreadsheet_NameBox {
            get {
                // The key is NameBox, but the stored text reads "Sheet-level name". Callers get
                // that text whatever the key suggests.
                return ResourceManager.GetString("Spreadsheet_NameBox", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The name already exists.
        /// </summary>
        public static string Spreadsheet_NameExists {
            get {
                // Spreadsheet_NameExists and Spreadsheet_NameRequired are separate validation
                // messages for the name dialog. Each must have an entry to be shown.
                return ResourceManager.GetString("Spreadsheet_NameExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name Manager.
        /// </summary>
        public static string Spreadsheet_NameManager {
            get {
                return ResourceManager.GetString("Spreadsheet_NameManager", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The new name is required.
        /// </summary>
        public static string Spreadsheet_NameRequired {
            get {
                return ResourceManager.GetString("Spreadsheet_NameRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the negative binomial distribution.
        /// </summary>
        public static string Spreadsheet_NEGBINOMDIST {
            get {
                return ResourceManager.GetString("Spreadsheet_NEGBINOMDIST", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the number of whole workdays between two date values.
        /// </summary>
        public static string Spreadsheet_NETWORKDAYS {
            get {
                return ResourceManager.GetString("Spreadsheet_NETWORKDAYS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New.
        /// </summary>
        public static string Spreadsheet_New {
            get {
                return ResourceManager.GetString("Spreadsheet_New", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Next Month.
        /// </summary>
        public static string Spreadsheet_NextMonth {
            get {
                return ResourceManager.GetString("Spreadsheet_NextMonth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Next Quarter.
        /// </summary>
        public static string Spreadsheet_NextQuarter {
            get {
                return ResourceManager.GetString("Spreadsheet_NextQuarter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Next Week.
        /// </summary>
        public static string Spreadsheet_NextWeek {
            get {
                return ResourceManager.GetString("Spreadsheet_NextWeek", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Next Year.
        /// </summary>
        public static string Spreadsheet_NextYear {
            get {
                return ResourceManager.GetString("Spreadsheet_NextYear", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No Border.
        /// </summary>
        public static string Spreadsheet_NoBorder {
            get {
                return ResourceManager.GetString("Spreadsheet_NoBorder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No data in selected range. Please select valid range and try again.
        /// </summary>
        public static string Spreadsheet_NoDataInRange {
            get {
                // Spreadsheet_NoDataInRange, Spreadsheet_NoRecords and Spreadsheet_NoResult are
                // three different empty-state messages with their own keys.
                return ResourceManager.GetString("Spreadsheet_NoDataInRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No records to display.
        /// </summary>
        public static string Spreadsheet_NoRecords {
            get {
                return ResourceManager.GetString("Spreadsheet_NoRecords", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No result.
        /// </summary>
        public static string Spreadsheet_NoResult {
            get {
                return ResourceManager.GetString("Spreadsheet_NoResult", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the normal cumulative distribution.
        /// </summary>
        public static string Spreadsheet_NORMDIST {
            get {
                return ResourceManager.GetString("Spreadsheet_NORMDIST", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the inverse of the normal cumulative distribution.
        /// </summary>
        public static string Spreadsheet_NORMINV {
            get {
                return ResourceManager.GetString("Spreadsheet_NORMINV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the standard normal cumulative distribution.
        /// </summary>
        public static string Spreadsheet_NORMSDIST {
            get {
                return ResourceManager.GetString("Spreadsheet_NORMSDIST", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the inverse of the standard normal distribution.
        /// </summary>
        public static string Spreadsheet_NORMSINV {
            get {
                return ResourceManager.GetString("Spreadsheet_NORMSINV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns TRUE if the logical value argument is FALSE; returns FALSE if the logical value argument is TRUE.
        /// </summary>
        public static string Spreadsheet_NOT {
            get {
                return ResourceManager.GetString("Spreadsheet_NOT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not Equal To.
        /// </summary>
        public static string Spreadsheet_NotEqual {
            get {
                // The comparison labels Spreadsheet_GreaterThan, Spreadsheet_GreaterThanOrEqual,
                // Spreadsheet_LessThan, Spreadsheet_LessThanOrEqual and Spreadsheet_NotEqual are
                // separate keys. Filter menus that use them need all five entries in each culture.
                return ResourceManager.GetString("Spreadsheet_NotEqual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the serial number of the current datetime value.
        /// </summary>
        public static string Spreadsheet_NOW {
            get {
                return ResourceManager.GetString("Spreadsheet_NOW", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the number of periods for an investment based on periodic, constant payments and a constant interest rate.
        /// </summary>
        public static string Spreadsheet_NPER {
            get {
                return ResourceManager.GetString("Spreadsheet_NPER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Calculates the net present value of an investment by using a discount rate and a series of future payments (negative values) and income (positive values).
        /// </summary>
        public static string Spreadsheet_NPV {
            get {
                return ResourceManager.GetString("Spreadsheet_NPV", resourceCulture);
            }
        }
    }
}
