/*
 * Reads five integer multikill and headshot reputation settings from one XML element into readonly
 * fields.
 */
using System.Xml;

public class ReputationBonusData
{
    public readonly int multikill_starts_from;

    public readonly int multikill_time_per_kill;

    public readonly int multikill_reputation_per_kill;

    public readonly int headshots_only_starts_from;
    
    public readonly int headshots_only_reputation_per_headshot;

    public ReputationBonusData(XmlNode node)
    {
        // All five attributes are required. A missing one throws NullReferenceException, and
        // int.Parse throws FormatException on non-integer text.
        multikill_starts_from = int.Parse(node.Attributes["multikill_starts_from"].Value);
        multikill_time_per_kill = int.Parse(node.Attributes["multikill_time_per_kill"].Value);
        multikill_reputation_per_kill = int.Parse(node.Attributes["multikill_reputation_per_kill"].Value);

        headshots_only_starts_from = int.Parse(node.Attributes["headshots_only_starts_from"].Value);
        headshots_only_reputation_per_headshot = int.Parse(node.Attributes["headshots_only_reputation_per_headshot"].Value);
    }
}
