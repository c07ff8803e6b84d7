namespace ObbeVia.BL.Doctors;

/// <summary>
/// A single KIM search result, holding the normalized hash and the matching KIM address.
/// </summary>
public record KimSearchResult(string NormalizedHash, string KimAddress);
