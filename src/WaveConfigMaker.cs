/*
 * Turns an XML level resource into a WaveConfig made of EnemyConfig entries. GenerateWave builds
 * the resource path and hands the loaded text to CreateEnemyWave. That method walks each child of
 * every enemies element, rolls its spawn chance, and expands it into a grid of copies through two
 * nested repeat counts. createEnemyMovement builds each copy: it reads attributes with fallbacks,
 * shifts the moveTo coordinates by the copy's counters, and applies the godMode health overrides.
 * The two virtual prefix methods let a subclass redirect both resource lookups.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

public class WaveConfigMaker
{

    public WaveConfigMaker()
    {
    }

    /// <summary>
    /// The path is the prefix, then the folder from getDifficultyPath, then "/level" and the
    /// number, so number 3 gives prefix + "easy/level3". If no TextAsset exists there,
    /// Resources.Load returns null and CreateEnemyWave throws when it reads the text.
    /// </summary>
    public WaveConfig GenerateWave(int number, int difficulty, bool godMode)
    {
        string file = getFilePrefix() + getDifficultyPath(difficulty) + "/level" + number;
        return CreateEnemyWave(Resources.Load<TextAsset>(file), godMode);
    }

    private WaveConfig CreateEnemyWave(TextAsset enemyConfig, bool godMode)
    {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(enemyConfig.text);
        // Every enemies element anywhere in the document is visited, and each of its children is
        // one enemy entry. Children that are not elements, such as comments, have null Attributes
        // and are skipped below.
        XmlNodeList topNodeList = xmlDoc.GetElementsByTagName("enemies");

        List<EnemyConfig> enemyConfigs = new List<EnemyConfig>();

        foreach (XmlNode enemyNode in topNodeList)
        {
            XmlNodeList enemiesNodeList = enemyNode.ChildNodes;

            foreach (XmlLinkedNode enemyAttributeNode in enemiesNodeList)
            {
                XmlAttributeCollection enemyAttributes = enemyAttributeNode.Attributes;

                if (enemyAttributes == null)
                {
                    continue;
                }

                int spawnPercentChance = 100;
                if (enemyAttributes.GetNamedItem("spawnPercentChance") != null)
                {
                    spawnPercentChance = System.Convert.ToInt16(enemyAttributes.GetNamedItem("spawnPercentChance").Value);
                }

                // The int overload of Random.Range excludes its upper bound, so rolls run 0..99
                // and the enemy spawns only when the roll is below the chance. 100 (the default)
                // or more always spawns, 30 spawns on 30 of 100 rolls, and 0 or less never spawns.
                // A non-numeric value throws FormatException, and a value above 32767 throws
                // OverflowException.
                if (Random.Range(0, 100) >= spawnPercentChance)
                {
                    continue;
                }

                // The offsets are read only when repeatTimes is present. Without it there is one
                // copy with no offset. Example: repeatTimes 3 with xModifier 1.5 gives copies
                // whose moveTo x grows by 0, 1.5 and 3.
                int repeatTimes = 1;
                float xModifier = 0;
                float yModifier = 0;

                if (enemyAttributes.GetNamedItem("repeatTimes") != null)
                {
                    repeatTimes = System.Convert.ToInt16(enemyAttributes.GetNamedItem("repeatTimes").Value);
                    if (enemyAttributes.GetNamedItem("xModifier") != null)
                    {
                        xModifier = System.Convert.ToSingle(enemyAttributes.GetNamedItem("xModifier").Value, CultureInfo.InvariantCulture);
                    }
                    if (enemyAttributes.GetNamedItem("yModifier") != null)
                    {
                        yModifier = System.Convert.ToSingle(enemyAttributes.GetNamedItem("yModifier").Value, CultureInfo.InvariantCulture);
                    }
                }

                // A second, independent repeat axis with its own offsets, scaled by the inner
                // counter j.
                int secondRepeatTimes = 1;
                float secondXModifier = 0;
                float secondYModifier = 0;

                if (enemyAttributes.GetNamedItem("secondRepeatTimes") != null)
                {
                    secondRepeatTimes = System.Convert.ToInt16(enemyAttributes.GetNamedItem("secondRepeatTimes").Value);
                    if (enemyAttributes.GetNamedItem("secondXModifier") != null)
                    {
                        secondXModifier = System.Convert.ToSingle(enemyAttributes.GetNamedItem("secondXModifier").Value, CultureInfo.InvariantCulture);
                    }
                    if (enemyAttributes.GetNamedItem("secondYModifier") != null)
                    {
                        secondYModifier = System.Convert.ToSingle(enemyAttributes.GetNamedItem("secondYModifier").Value, CultureInfo.InvariantCulture);
                    }
                }

                // Builds repeatTimes × secondRepeatTimes configs, outer counter first. Counts of 2
                // and 3 give six enemies, ordered (0,0), (0,1), (0,2), (1,0) and so on. A count of
                // zero or less adds none.
                for (int i = 0; i < repeatTimes; i++)
                {
                    for (int j = 0; j < secondRepeatTimes; j++)
                    {
                        enemyConfigs.Add(createEnemyMovement(enemyAttributeNode, enemyAttributes, i, xModifier, yModifier, j, secondXModifier, secondYModifier, godMode));
                    }
                }

            }
        }

        return new WaveConfig(enemyConfigs, null);
    }

    /// <summary>
    /// Builds one EnemyConfig for the copy at (firstCounter, secondCounter). The id, name and
    /// health attributes are required: if one is missing, GetNamedItem returns null and the read
    /// throws NullReferenceException. Convert.ToBoolean accepts only True or False, in any letter
    /// case, and throws FormatException for anything else.
    /// </summary>
    private EnemyConfig createEnemyMovement(XmlLinkedNode enemyAttributeNode, XmlAttributeCollection enemyAttributes, int firstCounter, float xModifier, float yModifier, int secondCounter, float secondXModifier, float secondYModifier, bool godMode)
    {
        EnemyConfig enemy = new EnemyConfig(System.Convert.ToInt16(enemyAttributes.GetNamedItem("id").Value));

        string type = "MinionBase";
        if (enemyAttributes.GetNamedItem("type") != null)
        {
            type = enemyAttributes.GetNamedItem("type").Value;
        }

        if (enemyAttributes.GetNamedItem("flyInCurves") != null)
        {
            enemy.flyInCurves = System.Convert.ToBoolean(enemyAttributes.GetNamedItem("flyInCurves").Value);
        }

        if (enemyAttributes.GetNamedItem("respawnatstart") != null)
        {
            enemy.respawnAtStart = System.Convert.ToBoolean(enemyAttributes.GetNamedItem("respawnatstart").Value);
        }

        if (enemyAttributes.GetNamedItem("missileEverySeconds") != null)
        {
            enemy.missileEverySecond = System.Convert.ToSingle(enemyAttributes.GetNamedItem("missileEverySeconds").Value, CultureInfo.InvariantCulture);
        }

        if (enemyAttributes.GetNamedItem("missileHealth") != null)
        {
            enemy.missileHealth = System.Convert.ToSingle(enemyAttributes.GetNamedItem("missileHealth").Value, CultureInfo.InvariantCulture);
            // godMode forces missile health to 0.1 only when the attribute exists. Without the
            // attribute the field stays -1.
            if (godMode)
            {
                enemy.missileHealth = 0.1f;
            }
        }

        if (enemyAttributes.GetNamedItem("restartAtIndex") != null)
        {
            enemy.restartAtIndex = System.Convert.ToInt16(enemyAttributes.GetNamedItem("restartAtIndex").Value);
        }

        if (enemyAttributes.GetNamedItem("shootsAtPosition") != null)
        {
            enemy.shootsAtPosition = System.Convert.ToBoolean(enemyAttributes.GetNamedItem("shootsAtPosition").Value);
        }

        if (enemyAttributes.GetNamedItem("count4Subwave") != null)
        {
            enemy.count4Subwave = System.Convert.ToInt16(enemyAttributes.GetNamedItem("count4Subwave").Value);
        }

        if (enemyAttributes.GetNamedItem("subwave") != null)
        {
            enemy.subwave = System.Convert.ToInt16(enemyAttributes.GetNamedItem("subwave").Value);
        } else {
            enemy.subwave = 1;
        }

        if (enemyAttributes.GetNamedItem("boss") != null)
        {
            enemy.IsBoss = System.Convert.ToBoolean(enemyAttributes.GetNamedItem("boss").Value);
        }

        if (enemyAttributes.GetNamedItem("introImageIndex") != null)
        {
            enemy.introImageIndex = System.Convert.ToInt16(enemyAttributes.GetNamedItem("introImageIndex").Value);
        }

		enemy.type = type;
        enemy.name = enemyAttributes.GetNamedItem("name").Value;
        // The display name is looked up in I18N under "stars." plus the name, so the name "a" is
        // looked up as "stars.a".
        enemy.displayName = I18N.Instance.Get("stars." + enemy.name);
        enemy.health = System.Convert.ToSingle(enemyAttributes.GetNamedItem("health").Value, CultureInfo.InvariantCulture);
        // godMode replaces the parsed health with 10 for bosses and 0.1 for everything else. This
        // relies on the boss attribute having been read above.
        if (godMode)
        {
            if(enemy.IsBoss){
                enemy.health = 10f;
            } else {
                enemy.health = 0.1f;
            }
        }

        enemy.shootDelay = 0;
        if (enemyAttributes.GetNamedItem("resurrectTimes") != null)
        {
            enemy.resurrectTimes = System.Convert.ToInt16(enemyAttributes.GetNamedItem("resurrectTimes").Value);
        }
        if (enemyAttributes.GetNamedItem("shootDelay") != null)
        {
            enemy.shootDelay = System.Convert.ToSingle(enemyAttributes.GetNamedItem("shootDelay").Value, CultureInfo.InvariantCulture);
        }
        if (enemyAttributes.GetNamedItem("delayStart") != null)
        {
            enemy.delayStart = System.Convert.ToSingle(enemyAttributes.GetNamedItem("delayStart").Value, CultureInfo.InvariantCulture);
        }
        if (enemyAttributes.GetNamedItem("delayRestart") != null)
        {
            enemy.delayRestart = System.Convert.ToSingle(enemyAttributes.GetNamedItem("delayRestart").Value, CultureInfo.InvariantCulture);
        }
        if (enemyAttributes.GetNamedItem("useColour") != null)
        {
            enemy.useColour = enemyAttributes.GetNamedItem("useColour").Value;
        }
        if (enemyAttributes.GetNamedItem("missileColour") != null)
        {
            enemy.missileColour = enemyAttributes.GetNamedItem("missileColour").Value;
        }
        else
        {
            // Missile colour falls back to "red", while useColour stays null when it is absent.
            enemy.missileColour = "red";
        }

        // Movements
        List<MovementDestination> movementDestinations = new List<MovementDestination>();

        // ChildNodes holds every child node, but only moveTo elements become destinations. So
        // secondNumber counts moveTo entries, while movementNodeList.Count counts all children.
        XmlNodeList movementNodeList = enemyAttributeNode.ChildNodes;

        int secondNumber = 0;
        int modifySecond = 1;
        foreach (XmlNode movementNode in movementNodeList)
        {
            if (movementNode.Name == "moveTo")
            {
                // With onlymodifyfirst exactly "true", modifySecond is 0 from moveTo index 2 up to
                // the second-last child. Example with five moveTo children: indices 0, 1 and 4
                // keep the first-axis offset, and indices 2 and 3 lose it. This flag does not
                // touch the second-axis offset.
                if (enemyAttributes.GetNamedItem("onlymodifyfirst") != null && enemyAttributes.GetNamedItem("onlymodifyfirst").Value == "true")
                {
                    if (secondNumber > 1 && secondNumber + 1 < movementNodeList.Count)
                    {
                        modifySecond = 0;
                    }
                    else
                    {
                        modifySecond = 1;
                    }
                }
                XmlAttributeCollection movementAttributes = movementNode.Attributes;

                MovementDestination md;
                // A standTime entry is a pause, and its constructor leaves x, y and speed at 0.
                if (movementAttributes.GetNamedItem("standTime") != null)
                {
                    md = new MovementDestination(System.Convert.ToSingle(movementAttributes.GetNamedItem("standTime").Value, CultureInfo.InvariantCulture));

                    // Here only lazerToX takes the first-axis offset. lazerToY is required
                    // alongside it, and lazerTime is not read in this branch.
                    if (movementAttributes.GetNamedItem("lazerToX") != null)
                    {
                        enemy.hasLazer = true;
                        md.hasLazerCoordinates = true;
                        float lazerX = System.Convert.ToSingle(movementAttributes.GetNamedItem("lazerToX").Value, CultureInfo.InvariantCulture);
                        lazerX += xModifier * firstCounter * modifySecond;
                        md.lazerToX = lazerX;
                        md.lazerToY = System.Convert.ToSingle(movementAttributes.GetNamedItem("lazerToY").Value, CultureInfo.InvariantCulture);
                    }

                    if (movementAttributes.GetNamedItem("shoot") != null)
                    {
                        md.shoot = System.Convert.ToBoolean(movementAttributes.GetNamedItem("shoot").Value);
                    }

                    // Both attack flags are set just because the attribute is present; its value
                    // is ignored.
                    if (movementAttributes.GetNamedItem("attackTypeKmhmh") != null)
                    {
                        md.kmhmh = true;
                    }

                    if (movementAttributes.GetNamedItem("attackTypeRoundhouse") != null)
                    {
                        md.roundHouse = true;
                    }
                }
                else
                {
                    float x = System.Convert.ToSingle(movementAttributes.GetNamedItem("x").Value, CultureInfo.InvariantCulture);
                    float y = System.Convert.ToSingle(movementAttributes.GetNamedItem("y").Value, CultureInfo.InvariantCulture);
                    // Example: x 2, xModifier 1.5, firstCounter 2, modifySecond 1, secondXModifier
                    // -0.5 and secondCounter 1 give 2 + 3 - 0.5 = 4.5.
                    x += xModifier * firstCounter * modifySecond;
                    y += yModifier * firstCounter * modifySecond;
                    if (secondCounter > 0)
                    {
                        x += secondCounter * secondXModifier;
                        y += secondCounter * secondYModifier;
                    }
                    // seconds defaults to 0 and is stored as the destination's speed.
                    float seconds = 0;
                    if (movementAttributes.GetNamedItem("seconds") != null)
                    {
                        seconds = System.Convert.ToSingle(movementAttributes.GetNamedItem("seconds").Value, CultureInfo.InvariantCulture);
                    }

                    md = new MovementDestination(x, y, seconds);

                    if (movementAttributes.GetNamedItem("shoot") != null)
                    {
                        md.shoot = System.Convert.ToBoolean(movementAttributes.GetNamedItem("shoot").Value);
                    }

                    // In a move entry the laser target is not offset. Once lazerToX is present,
                    // lazerToY and lazerTime are both required.
                    if (movementAttributes.GetNamedItem("lazerToX") != null)
                    {
                        enemy.hasLazer = true;
                        md.hasLazerCoordinates = true;
                        md.lazerToX = System.Convert.ToSingle(movementAttributes.GetNamedItem("lazerToX").Value, CultureInfo.InvariantCulture);
                        md.lazerToY = System.Convert.ToSingle(movementAttributes.GetNamedItem("lazerToY").Value, CultureInfo.InvariantCulture);
                        md.lazerTime = System.Convert.ToSingle(movementAttributes.GetNamedItem("lazerTime").Value, CultureInfo.InvariantCulture);
                    }
                }

                movementDestinations.Add(md);

                secondNumber++;
            }
        }
        enemy.setMovementDestinations(movementDestinations);

        // Shoot Patterns
        if (enemyAttributes.GetNamedItem("shootPattern") != null)
        {
            int shootEvery = 1;

            if (enemyAttributes.GetNamedItem("shootEvery") != null)
            {
                shootEvery = System.Convert.ToInt16(enemyAttributes.GetNamedItem("shootEvery").Value);
            }

            // A copy gets the pattern only when its outer counter plus one is a multiple of
            // shootEvery. With shootEvery 2, copies with firstCounter 1 and 3 get it, and all
            // inner copies share their outer step's result. shootEvery 0 throws
            // DivideByZeroException, and a missing resource leaves shootPattern null.
            if ((firstCounter + 1) % shootEvery == 0)
            {
                enemy.shootPattern = Resources.Load<TextAsset>(getShootPatternFilePrefix() + enemyAttributes.GetNamedItem("shootPattern").Value);
            }
        }

        return enemy;
    }

    /// <summary>
    /// Resource root for level files, which a subclass can override.
    /// </summary>
    protected virtual string getFilePrefix()
    {
        return "nixundnix";
    }

    /// <summary>
    /// Resource root for shoot pattern files, which can be overridden separately from the level
    /// root.
    /// </summary>
    protected virtual string getShootPatternFilePrefix()
    {
        return "nixundnix";
    }

    private string getDifficultyPath(int difficulty)
    {
        return "easy";
    }
}
