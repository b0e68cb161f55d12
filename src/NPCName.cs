/*
 * Keeps a global registry of name parts. Each constructed name adds itself to static lists for
 * male first names, female first names and last names according to its flags and gender. The init
 * method fills those lists with a fixed set of entries.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Instances matter for their registration side effect; each created object is kept alive by the
/// lists it joins.
/// </summary>
public class NPCName
{
    public string name;
    public bool firstName;
    public bool lastName;
    /// <summary>
    /// Gender is tested only against Male, Female and Any; a first name with any other value joins
    /// neither first-name list.
    /// </summary>
    public NameGenders gender;

    /// <summary>
    /// These static lists are shared by every caller and stay empty until init or the constructor
    /// fills them.
    /// </summary>
    public static List<NPCName> maleFirstNames = new List<NPCName>();
    public static List<NPCName> femaleFirstNames = new List<NPCName>();
    public static List<NPCName> lastNames = new List<NPCName>();

    /// <summary>
    /// The gender defaults to Any, which matters only for first names; last names ignore gender.
    /// </summary>
    public NPCName(string name, bool firstName, bool lastName, NameGenders gender = NameGenders.Any)
    {
        this.name = name;
        this.firstName = firstName;
        this.lastName = lastName;
        this.gender = gender;

        // A name flagged as both a first and a last name is added to both kinds of list, and a
        // first name of gender Any goes into both first-name lists.
        if(firstName)
        {
            if (gender == NameGenders.Male || gender == NameGenders.Any)
            {
                maleFirstNames.Add(this);
            }
            if (gender == NameGenders.Female || gender == NameGenders.Any)
            {
                femaleFirstNames.Add(this);
            }
        }
        if (lastName)
        {
            lastNames.Add(this);
        }
    }

    /// <summary>
    /// The lists are never cleared, so each call appends every entry again; calling it twice
    /// doubles every list.
    /// </summary>
    public static void init()
    {
        // These are male first names; some are also flagged as last names and so join lastNames
        // too.
        new NPCName("Gary", true, false, NameGenders.Male);
        new NPCName("Steve", true, false, NameGenders.Male);
        new NPCName("Paul", true, false, NameGenders.Male);
        new NPCName("Michael", true, false, NameGenders.Male);
        new NPCName("William", true, false, NameGenders.Male);
        new NPCName("Graham", true, true, NameGenders.Male);
        new NPCName("Scott", true, true, NameGenders.Male);
        new NPCName("Robert", true, false, NameGenders.Male);
        new NPCName("Murray", true, true, NameGenders.Male);
        new NPCName("Thomas", true, true, NameGenders.Male);
        new NPCName("Ronald", true, false, NameGenders.Male);
        new NPCName("James", true, true, NameGenders.Male);
        new NPCName("Peter", true, false, NameGenders.Male);
        new NPCName("Neville", true, false, NameGenders.Male);
        new NPCName("George", true, true, NameGenders.Male);
        new NPCName("Clark", true, true, NameGenders.Male);
        new NPCName("David", true, true, NameGenders.Male);
        new NPCName("Norman", true, false, NameGenders.Male);
        new NPCName("Jurgen", true, false, NameGenders.Male);
        new NPCName("Tony", true, false, NameGenders.Male);
        new NPCName("Jack", true, false, NameGenders.Male);
        new NPCName("Tomasz", true, false, NameGenders.Male);
        new NPCName("Ruben", true, false, NameGenders.Male);
        new NPCName("Jordan", true, false, NameGenders.Male);

        // These are female first names, each added to femaleFirstNames only.
        new NPCName("Sally", true, false, NameGenders.Female);
        new NPCName("Susan", true, false, NameGenders.Female);
        new NPCName("Rebecca", true, false, NameGenders.Female);
        new NPCName("Angela", true, false, NameGenders.Female);
        new NPCName("Kate", true, false, NameGenders.Female);
        new NPCName("Catherine", true, false, NameGenders.Female);
        new NPCName("Ann", true, false, NameGenders.Female);
        new NPCName("Christa", true, false, NameGenders.Female);
        new NPCName("Christine", true, false, NameGenders.Female);
        new NPCName("Ellen", true, false, NameGenders.Female);
        new NPCName("Lucy", true, false, NameGenders.Female);
        new NPCName("Marie", true, false, NameGenders.Female);
        new NPCName("Melinda", true, false, NameGenders.Female);
        new NPCName("Andrea", true, false, NameGenders.Female);
        new NPCName("Felicity", true, false, NameGenders.Female);
        new NPCName("Carrie", true, false, NameGenders.Female);
        new NPCName("Victoria", true, false, NameGenders.Female);
        new NPCName("Chantel", true, false, NameGenders.Female);
        new NPCName("Sandra", true, false, NameGenders.Female);
        new NPCName("Gemma", true, false, NameGenders.Female);
        new NPCName("Skye", true, false, NameGenders.Female);
        // Entries with firstName false use the default gender and join only lastNames; a name
        // repeated here is stored as a separate entry each time.
        new NPCName("Burgess", false, true);
        new NPCName("Williams", false, true);
        new NPCName("Pearse", false, true);
        // This one is also a male first name, so it joins maleFirstNames as well as lastNames
        // despite sitting among the surnames.
        new NPCName("Harrison", true, true, NameGenders.Male);
        new NPCName("Page", false, true);
        new NPCName("Smith", false, true);
        new NPCName("Jones", false, true);
        new NPCName("Ripley", false, true);
        new NPCName("Hudson", false, true);
        new NPCName("Bishop", false, true);
        new NPCName("Smith", false, true);
        new NPCName("O'Neill", false, true);
        new NPCName("O'Brian", false, true);
        new NPCName("Corbett", false, true);
        new NPCName("Hammond", false, true);
        new NPCName("Sanchez", false, true);
        new NPCName("Gleason", false, true);
        new NPCName("Koslowski", false, true);
        new NPCName("Kapoor", false, true);
        new NPCName("Warner", false, true);
        new NPCName("Michaelson", false, true);
        new NPCName("Williamson", false, true);
        new NPCName("Peterson", false, true);
        new NPCName("Rimmer", false, true);
        new NPCName("MacKenzie", false, true);
        new NPCName("Kendall", false, true);
        new NPCName("Wilson", false, true);
        new NPCName("Tong", false, true);
        new NPCName("Armstrong", false, true);
        new NPCName("Churchill", false, true);
        new NPCName("Johnson", false, true);
        new NPCName("Cox", false, true);
        new NPCName("Mitchell", false, true);
        new NPCName("Rimmer", false, true);
        new NPCName("Wright", false, true);
        new NPCName("Wilmot", false, true);
        new NPCName("Cartano", false, true);
        new NPCName("Pardo", false, true);
        new NPCName("Rychtyk", false, true);
        new NPCName("Bell", false, true);
        new NPCName("Anderson", false, true);
    }
}
