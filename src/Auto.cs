/*
 * Picks a random display name and a random robot image file name for a genre argument. Both
 * methods follow one pattern. Each builds two local string lists and creates a System.Random. It
 * chooses the male list when genre is exactly "M" and the female list otherwise, then returns the
 * entry at a uniformly drawn index. Nothing is shared between calls, because the lists and the
 * generator are locals rebuilt on each call, so the methods can run in any order. Passing the same
 * genre to both keeps a name and its image on the same side of that split.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static because it holds no state, so callers use Auto.GetRandomNickname and
/// Auto.GetRandomRobotImageName directly without creating an instance.
/// </summary>
public static class Auto
{
    /// <summary>
    /// Returns one entry of nomsHommes or nomsFemmes, never null because both lists are non-empty.
    /// Some entries contain a space or an accented letter, so a result can be two words long.
    /// </summary>
    public static string GetRandomNickname(string genre)
    {
        // Selection is uniform over positions, not over distinct names, so a repeated entry is
        // more likely to be drawn. For example, "Liam" appears three times and comes up three
        // times as often as a name listed once, so adding or removing duplicates changes these
        // odds.
        List<string> nomsHommes = new List<string>
        {
            "Amir", "Bilal", "Farid", "Karim", "Mehdi", 
            "Nabil", "Omar", "Riad", "Sami", "Tariq", 
            "Youssef", "Ziad", "Adam", "Alex", "David", 
            "Gabriel", "Isaac", "Joseph", "Lucas", "Marcus", 
            "Noah", "Raphael", "Simon", "Amin", "Anas", 
            "Asim", "Aziz", "Hassan", "Imad", "Khalil", 
            "Majid", "Najib", "Rashid", "Salim", "Zaki", 
            "Alec", "Brian", "Caleb", "Ethan", "Felix", 
            "Gavin", "Henry", "Ian", "Jared", "Kevin", 
            "Liam", "Miles", "Nathan", "Owen", "Ryan", 
            "Samuel", "Trevor", "Victor", "Wyatt", "Yusuf", 
            "Zane", "Zayn", "Liam", "Noah", "Oliver",
            "Lucas", "Mateo", "Ethan", "Daniel", "Alexander", 
            "Max", "Leo", "Jayden", "Gabriel", "Luca", 
            "Hugo", "Sam", "Isaac", "Kai", "Oscar", 
            "Levi", "Felix", "Mohammed", "Amir", "Hassan", 
            "Youssef", "Omar", "Ali", "Ibrahim", "Samir", 
            "Malik", "Kareem", "Ahmad", "Jamal", "Tariq", 
            "Idris", "Zayd", "Rafiq", "Faisal", "Haris", 
            "Suleiman", "Nabil", "Abou Bakr", "Abou Hamza", "Abou Hafs",
            "Abou Ibrahim", "Abou Issa", "Abou Jaafar", "Abou Khalid", "Abou Mohammed",
            "Abou Obeida", "Abou Omar", "Abou Saad", "Abou Saleh", "Abou Talha",
            "Abou Yusuf", "Abou Zaid", "Abou Bakr", "Abou Ahmed", "Abou Abdullah",
            "Abou Ali", "Abou Amina", "Abou Anas", "Abou Ayman", "Abou Ayyoub",
            "Abou Bader", "Abou Badr", "Abou Bassam", "Abou Dawoud", "Abou ElKacem",
            "Abou ElQassim", "Abou Hamed", "Abou Hassan", "Abou Houraira", "Abou Idriss",
            "Abou Jihad", "Abou Khalil", "Abou Layla", "Abou Mahmoud", "Abou Moussa",
            "Abou Naim", "Abou Nasser", "Abou Othman", "Abou Qassim", "Abou Samir",
            "Abou Sufyan", "Abou Taher", "Abou Walid", "Abou Yazid", "Abou Zakariya",
            "Abou Ziad", "Abou Ali", "Abou Bilal", "Abou Fares", "Abou Fathi",
            "Abou Khadija", "Abou Madin", "Abou Malek", "Abou Marwan", "Abou Mazen",
            "Abou Moumin", "Abou Nidal", "Abou Omar", "Abou Soufiane", "Abou Tarek",
            "Abou Tawfiq", "Abou Torki", "Abou Yahya", "Abou Youssef", "Abou Zineb",
            "Abou Ahmed", "Abou Ameen", "Abou Arwa", "Abou Ayad", "Abou Firas",
            "Abou Ghassan", "Abou Hadi", "Abou Hazim", "Abou Ismail", "Abou Jaber",
            "Abou Khaled", "Abou Laila", "Abou Lotfi", "Abou Mahir", "Abou Mohamed",
            "Abou Mounir", "Abou Nabil", "Abou Nour", "Abou Omar", "Abou Saeed",
            "Abou Salem", "Abou Souhail", "Abou Taoufik", "Abou Tariq", "Abou Walid",
            "Abou Younes", "Abou Yousif", "Abou Zahir", "Abou Zakariya", "Abou Zeid",
            "Abou Adam", "Abou Amer", "Abou Ayoub", "Abou Bilal", "Abou Chaima",
            "Abou Ghalya", "Abou Ibrahim", "Abou Issam", "Abou Isse", "Abou Jafar",
            "Abou Joud", "Abou Karam", "Abou Mady", "Abou Maissam", "Abou Malik",
            "Abou Mohamed", "Abou Mokhtar", "Abou Mouslim", "Alex", "Andy",
            "Anthony", "Ari", "Ben", "Bill", "Billy",
            "Blake", "Bob", "Bobby", "Brad", "Brady",
            "Brian", "Cameron", "Charlie", "Chris", "Christopher",
            "Connor", "Corey", "Craig", "Daniel", "David",
            "Dean", "Dennis", "Derek", "Don", "Douglas",
            "Drew", "Dustin", "Dylan", "Earl", "Eddie",
            "Edward", "Eli", "Eric", "Ethan", "Eugene",
            "Frank", "Fred", "Gabriel", "Garrett", "Gary",
            "George", "Gerald", "Gilbert", "Glen", "Greg",
            "Gregory", "Guy", "Hank", "Harold", "Harry",
            "Henry", "Howard", "Ian", "Jack", "Jacob",
            "James", "Jamie", "Jared", "Jason", "Jay",
            "Jeff", "Jeffrey", "Jeremy", "Jerry", "Jesse",
            "Jim", "Jimmy", "Joe", "Joel", "John",
            "Johnny", "Jonathan", "Jordan", "Joseph", "Josh",
            "Joshua", "Juan", "Julian", "Justin", "Keith",
            "Ken", "Kevin", "Kyle", "Larry", "Lawrence",
            "Lee", "Leon", "Liam", "Logan", "Louis",
            "Lucas", "Luke", "Marc", "Marcus", "Mark",
            "Martin", "Marvin", "Matt", "Matthew", "Max",
            "Miguel", "Mike", "Mitchell", "Nate", "Nathan",
            "Neil", "Nick", "Noah", "Norman", "Oliver",
            "Oscar", "Patrick", "Paul", "Perry", "Peter",
            "Phil", "Philip", "Quentin", "Ralph", "Randy",
            "Ray", "Raymond", "Reed", "Ricardo", "Richard",
            "Rick", "Robert", "Robin", "Rodney", "Roger",
            "Ron", "Ronald", "Ross", "Roy", "Russell",
            "Ryan", "Sam", "Samuel", "Scott", "Sean",
            "Sebastian", "Seth", "Shane", "Shawn", "Sidney",
            "Spencer", "Stanley", "Stephen", "Steve", "Steven",
            "Stuart", "Terry", "Theo", "Thomas", "Tim",
            "Timothy", "Toby", "Todd", "Tom", "Tony",
            "Travis", "Trevor", "Tyler", "Victor", "Vincent",
            "Wade", "Walter", "Warren", "Wayne", "Wesley",
            "Will"
        };

        // Follows the same weighting rule as nomsHommes, and "Amina" appears three times here. The
        // list contains "Aïcha", so the source file must stay in an encoding that keeps the
        // diaeresis.
        List<string> nomsFemmes = new List<string>
        {
            "Aïcha", "Amal", "Amina", "Asma", "Fatima", 
            "Hafida", "Hayat", "Imane", "Jalila", "Kenza", 
            "Lamia", "Lina", "Malika", "Amina", "Amira", 
            "Fatima", "Hajar", "Jamilah", "Khadija", "Leila", 
            "Mariam", "Nadia", "Rania", "Nadia", "Nawal", 
            "Nour", "Rania", "Sabrina", "Safia", "Saida", 
            "Salma", "Sana", "Sihem", "Soraya", "Wafa", 
            "Yasmina", "Zahra", "Zineb",
            "Aaliyah", "Adila", "Adra", "Afra", "Afya",
            "Ahlem", "Aida", "Aila", "Aisha", "Aitana",
            "Akila", "Alia", "Aliyah", "Alyah", "Alya",
            "Amara", "Ameena", "Amina", "Amira", "Anisa",
            "Anissa", "Anwar", "Aqila", "Areej", "Ariana",
            "Arwa", "Asiya", "Asra", "Atifa", "Aya",
            "Ayesha", "Aziza", "Basma", "Batoul", "Bouchra",
            "Dahlia", "Dalal", "Dana", "Dania", "Dima",
            "Djamila", "Doaa", "Ebru", "Elina", "Elissa",
            "Elodie", "Eman", "Emy", "Esma", "Fadila",
            "Fahima", "Fariha", "Fathia", "Fatima", "Fayza",
            "Fouzia", "Ghada", "Ghizlane", "Ghizlaine", "Ghalia",
            "Habiba", "Hadia", "Hagar", "Halima", "Hamida",
            "Hanane", "Hania", "Hanifa", "Hasna", "Hawa",
            "Hind", "Hoda", "Houda", "Houria", "Ibtisam",
            "Ikhlas", "Ikram", "Ilham", "Ines", "Ingrid",
            "Insaf", "Intissar", "Iqbal", "Israa", "Jalila",
            "Jana", "Janna", "Jawahir", "Jawhara", "Jazmin",
            "Jihane", "Jihan", "Jinan", "Joelle", "Joumana",
            "Kaoutar", "Kareen", "Karima", "Karina", "Kawthar",
            "Kenza", "Khadidja", "Khadoudja", "Khadija", "Khawla",
            "Laila", "Lamia", "Lamya", "Lana", "Latifa",
            "Leila", "Leyla", "Lina", "Louisa", "Lubna",
            "Lulia", "Luna", "Lynda", "Maha", "Mai",
            "Mais", "Majda", "Majida", "Malak", "Malika",
            "Manal", "Maram", "Mariam", "Marwa", "Maya",
            "Mayar", "Maysoon", "Maysa", "Safiya", "Samira",
            "Soraya", "Yasmin", "Zahra", "Aaliyah", "Aisha",
            "Chloe", "Dalia", "Emma", "Fiona", "Grace",
            "Hannah", "Iris", "Jasmine", "Kayla", "Lila",
            "Megan", "Nadia", "Olivia", "Penelope", "Riley",
            "Samantha", "Talia", "Violet", "Zoe"
        };

        // Qualified as System.Random because both System and UnityEngine declare a Random type, so
        // the bare name would be ambiguous and fail to compile. The code uses System.Random.Next
        // rather than UnityEngine.Random.Range.
        System.Random random = new System.Random();
        // String == is an ordinal, case-sensitive comparison, so only "M" picks the male list.
        // Values such as "m", "F" or null all take the else branch without throwing.
        if (genre == "M")
        {
            // Next(n) returns 0 through n - 1, so the index is always valid and every position has
            // the same chance. Adding names needs no other change because the bound comes from
            // Count.
            int index = random.Next(nomsHommes.Count);
            return nomsHommes[index];
        }
        else
        {
            // The else branch covers every value other than "M", so the female list is also the
            // fallback for unexpected input.
            int index = random.Next(nomsFemmes.Count);
            return nomsFemmes[index];
        }
    }

    /// <summary>
    /// Returns only a file name with its .jpg extension, not a path or a loaded image. It uses the
    /// same genre rule as GetRandomNickname.
    /// </summary>
    public static string GetRandomRobotImageName(string genre)
    {
        // Holds twenty-three file names numbered 001 to 023. Appending one is enough, since the
        // index bound is taken from Count.
        List<string> nomsRobotsFemme = new List<string>
        {
            "WR001.jpg", "WR002.jpg", "WR003.jpg", "WR004.jpg", "WR005.jpg", 
            "WR006.jpg", "WR007.jpg", "WR008.jpg", "WR009.jpg", "WR010.jpg", 
            "WR011.jpg", "WR012.jpg", "WR013.jpg", "WR014.jpg", "WR015.jpg", 
            "WR016.jpg", "WR017.jpg", "WR018.jpg", "WR019.jpg", "WR020.jpg", 
            "WR021.jpg", "WR022.jpg", "WR023.jpg"
        };

        // Liste des noms de robots pour les hommes
        List<string> nomsRobotsHomme = new List<string>
        {
            "MR001.jpg", "MR002.jpg", "MR003.jpg", "MR004.jpg", "MR005.jpg", 
            "MR006.jpg", "MR007.jpg", "MR008.jpg", "MR009.jpg"
        };

        // Fully qualified for the same reason as in GetRandomNickname: UnityEngine also declares a
        // Random type.
        System.Random random = new System.Random();
        // Uses the same exact, case-sensitive test as GetRandomNickname, so a given genre value
        // lands on the matching side in both methods.
        if (genre == "M")
        {
            // Worked example: Count is 9, so Next(9) yields 0 to 8. An index of 4 returns
            // "MR005.jpg", because the list index starts at 0 while the numbering starts at 001.
            int index = random.Next(nomsRobotsHomme.Count);
            return nomsRobotsHomme[index];
        }
        else
        {
            // Count is 23 here, so the largest index, 22, returns "WR023.jpg". Any genre other
            // than "M", including null, draws from this list.
            int index = random.Next(nomsRobotsFemme.Count);
            return nomsRobotsFemme[index];
        }
    }
}
