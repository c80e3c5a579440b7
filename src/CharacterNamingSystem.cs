/*
 * Picks first and last names for new characters from the lists in a CharacterNames object, drawing
 * each list's index through its own RandomIndexCycler. It then retries until the localised full
 * name is not already known to the character manager. Reset rewinds all three cyclers together,
 * and the private helpers only look up list entries at the indices the cyclers return.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterNamingSystem
{
    private CharacterNames m_Names;
    private RandomIndexCycler m_FemaleForenameSelector;
    private RandomIndexCycler m_MaleForenameSelector;
    private RandomIndexCycler m_SurnameSelector;

    public CharacterNamingSystem( CharacterNames names )
    {
        m_Names = names;
        
        // Each cycler is sized from its list's count at construction, so entries added to a list
        // afterwards are never picked.
        m_FemaleForenameSelector = new RandomIndexCycler( m_Names.FemaleForenames.Count, true );
        m_MaleForenameSelector   = new RandomIndexCycler( m_Names.MaleForenames.Count, true );
        m_SurnameSelector        = new RandomIndexCycler( m_Names.Surnames.Count, true );
    }

    public void Reset()
    {
        m_FemaleForenameSelector.Reset();
        m_MaleForenameSelector.Reset();
        m_SurnameSelector.Reset();
    }

    public void GenerateUniqueRandomName( Gender gender, out string firstName, out string lastName )
	{
        int timesChecked         = 0;
        string localisedFullName = string.Empty;

        firstName = string.Empty;
        lastName  = string.Empty;

		// Gives up after 20 collisions and leaves the last drawn name in the out parameters, so a
		// caller can still receive a name that already exists.
		while( timesChecked < 20 )
		{
            GetRandomName( gender, out firstName, out lastName );

            // Uniqueness is checked on the localised, space-joined form, while the out parameters
            // hold the unlocalised strings.
            localisedFullName = StringLocalisation.Localise( firstName ) + " " + StringLocalisation.Localise( lastName );
            if( ! App.Instance.CharacterManager.CharacterExists( localisedFullName ))
            {
                break;
            }

            ++timesChecked;
		}
	}

    private void GetRandomName( Gender gender, out string firstName, out string lastName )
    {
        firstName = GetRandomForename(gender);
        lastName  = GetRandomSurname();
    }

    private string GetRandomForename(Gender gender)
    {
        string    forename   = null;
        List<string>    source     = null;
        RandomIndexCycler cycler = null;
        
        // Any gender other than Female draws from the male list and cycler.
        if (gender == Gender.Female)
        {
            source = m_Names.FemaleForenames;
            cycler = m_FemaleForenameSelector;
        }
        else
        {
            source = m_Names.MaleForenames;
            cycler = m_MaleForenameSelector;
        }

        int index = cycler.PickNext();
        forename  = source[index];
        
        return forename;
    }

    private string GetRandomSurname()
    {
        int    index   = m_SurnameSelector.PickNext();
        string surname = m_Names.Surnames[index];
        
        return surname;
    }
}
