/*
 * Lowercase names for five query value types, each returned as a fixed string.
 */
namespace Jalsanex.Models.Search;

public static class QsValueTypes
{
    
    public static string Text=>"text";
    public static string Double=>"double";
    public static string Float=>"float";
    public static string Integer=>"integer";
    public static string Long=>"long";
}
