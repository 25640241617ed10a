/*
 * A companion definition that adds no fields to its base.
 */
namespace BeastBreaker.Companions
{
    public class MailCarrierDefinition : CompanionDefinition
    {
      
    }
}
