/*
 * Looks up a parameter's text data by language, scope and parameter name.
 */
namespace Module.GenericLabel
{
    public interface IParamDataProvider
    {
        IParamData GetParameterData(string bstrLanguageId, string bstrScope, string bstrParameter);
    }
}
