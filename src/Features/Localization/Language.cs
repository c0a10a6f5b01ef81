/*
 * Languages the localization feature can select; Russian is the default value.
 */
namespace Features.Localization
{
    public enum Language
    {
        Russian,
        English
    }
}
