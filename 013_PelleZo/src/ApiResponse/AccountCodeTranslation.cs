/*
 * Carries the per-language name, button text and user instruction of an account code.
 */
namespace PelleZo.ApiResponse;

public class AccountCodeTranslation
{
    public int IdAccountCode { get; set; }
    public int IdLanguage { get; set; }
    public string Name { get; set; }
    public string ButtonText { get; set; }
    public string UserInstruction { get; set; }
}
