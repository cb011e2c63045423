/// <summary>
/// Character ethnicity categories, with Generic as the zero default value.
/// </summary>
public enum Ethnicity
{
    Generic,
    Caucasian,
    Black,
    Asian,
    Indian,
    Hispanic
}
