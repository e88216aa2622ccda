/*
 * Exposes a list of talent descriptions and a method that sets a talent.
 */
using System.Collections.Generic;

public interface ITalentContainer
{
	List<TalentDescription> Talents { get; }
	void SetTalent(TalentDescription talent);
}
