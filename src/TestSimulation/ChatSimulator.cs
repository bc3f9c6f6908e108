/*
 * Generates fake user activity for the chat backend from a Unity component. Init picks which
 * behaviours to start. Each behaviour starts one coroutine per simulated user id; the coroutine
 * waits a random time, writes a location, message or photo through
 * ChatManagers.Instance.geofireManager, and then starts a fresh copy of itself, so activity goes
 * on until the component's coroutines stop. Random positions are drawn within simulationRadius of
 * the device's current GPS reading. Two scripted sequences instead place a few fixed users at
 * fixed coordinates and post set messages on a timed schedule.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using chat.entity;
using chat.api;
using chat.manager;
using chat.utils;
using com.draconianmarshmallows.geofire;
using Firebase.Database;

namespace chat.TestSimulation
{
public class ChatSimulator : MonoBehaviour
{
    /// <summary>
    /// Passed as the radius to GPSHelpers.GenerateRandomGeoPoint for every random position drawn
    /// around the current GPS reading, in whatever unit that helper uses.
    /// </summary>
    static readonly double simulationRadius = 170;
    /// <summary>
    /// Only GetTestUserIds reads this; its loop starts at 1, so 250 yields the 249 ids chatUser1 to
    /// chatUser249.
    /// </summary>
    static readonly int testUserCount = 250; // excluses chatUser0
    // ---------------------------------------------------
    static readonly int minMoveWait = 5; //seconds
    /// <summary>
    /// These bounds go to the int overload of Random.Range, whose upper bound is exclusive, so
    /// movement waits are whole seconds from 5 to 59; chat and photo waits likewise run from 30 to
    /// 119.
    /// </summary>
    static readonly int maxMoveWait = 60; //seconds
    static readonly int minChatWait = 30; //seconds
    static readonly int maxChatWait = 120; //seconds

    static readonly int minPhotoWait = 30; //seconds
    static readonly int maxPhotoWait = 120; //seconds

    // ---------------------------------------------------
    
    static readonly string msgTitle = "chatMessage";
    /// <summary>
    /// Prefix joined with a number to form every simulated user id, e.g. userTitle + 7 gives
    /// "chatUser7".
    /// </summary>
    static readonly string userTitle = "chatUser";
    /// <summary>
    /// Bounds both GetSimulationtUserIds and GetARandomUserId, so both draw from chatUser1 to
    /// chatUser49.
    /// </summary>
    static readonly int simulationUserCount = 50;
    static List<string> GetTestUserIds()
    {
        var ids = new List<string>();
        for(int i = 1; i < testUserCount; i++) // DO NOT move chatUser0
        {
            ids.Add(userTitle + i);
        }
        return ids;
    }
    public static List<string> GetSimulationtUserIds()
    {
        var ids = new List<string>();
        for(int i = 1; i < simulationUserCount; i++) // DO NOT move chatUser0
        {
            ids.Add(userTitle + i);
        }
        return ids;
    }

    public static string GetARandomUserId()
    {
        // Random.Range(1, 50) on ints never returns 50, so the result is always one of the ids
        // from GetSimulationtUserIds.
        return userTitle + Random.Range(1, simulationUserCount);
    }

    /// <summary>
    /// Runs the chosen behaviours in a fixed order. User creation writes synchronously before any
    /// coroutine starts, while the other flags only start coroutines, so several can run side by
    /// side; the defaults start movement alone.
    /// </summary>
    public void Init(bool creatInitUserDocs = false,
                     bool moveSimulation = true,
                     bool chatSimulation = false,
                     bool photoSimulation = false,
                     bool trailer1 = false,
                     bool trailer2 = false)
    {
        if(creatInitUserDocs)
        {
            CreateTestUsers();
        }
        if(moveSimulation)
        {
            SimulateUsersMoving();
        }
        if(chatSimulation)
        {
            SimulateUsersChatting();
        }
        if(photoSimulation)
        {
            SimulateUsersTakingPhotos();
        }
        if(trailer1)
        {
            Trailer1();
        }
        if (trailer2)
        {
            Trailer2();
        }
    }

    void SimulateUsersMoving()
    {
        foreach(var userId in GetSimulationtUserIds())
        {
            StartCoroutine(SimulateUserMovement(userId));
        }
    }

    void SimulateUsersChatting()
    {
        foreach (var userId in GetSimulationtUserIds())
        {
            StartCoroutine(SimulateUserChatting(userId));
        }
    }

    void SimulateUsersTakingPhotos()
    {
        foreach (var userId in GetSimulationtUserIds())
        {
            StartCoroutine(SimulateUserTakingAPhoto(userId));
        }
    }

    /// <summary>
    /// Each pass waits, draws a new nearby point, a random skin and a coin-flip share flag, and
    /// writes them. It then starts a new coroutine for the same user and ends, rather than looping.
    /// </summary>
    IEnumerator SimulateUserMovement(string userId)
    {
        yield return new WaitForSeconds(Random.Range(minMoveWait, maxMoveWait));
        GPSPoint newGPS = GenerateRandomGPSNearCurLocation();
        GeoLocation newGeoLocation = new GeoLocation(newGPS.latitude, newGPS.longitude);
        // Random.Range on floats can return 1, but the test is strictly greater than .5, so
        // sharing is on for roughly half of the moves.
        bool shareLocation = Random.Range(0f, 1f) > .5f;
        // ServerValue.Timestamp is a Firebase placeholder that the database replaces with its own
        // time when the write lands.
        ChatUserLocationContent chatUserContent = new ChatUserLocationContent(SkinConstants.GetRandomSkin(), ServerValue.Timestamp, shareLocation);
        ChatManagers.Instance.geofireManager.UpdateUserLocation(userId, newGeoLocation, chatUserContent); // will update user location only
        StartCoroutine(SimulateUserMovement(userId));
    }

    IEnumerator SimulateUserChatting(string userId)
    {
        yield return new WaitForSeconds(Random.Range(minChatWait, maxChatWait));
        ChatManagers.Instance.geofireManager.WriteNewMessage(SimulatedMessages.GetRandomMessage(), userId, GenerateRandomGPSNearCurLocation());
        StartCoroutine(SimulateUserChatting(userId));
    }

    static public string GetRandomPhotoPath()
    {
        List<string> photoPaths = new List<string>();
        photoPaths.Add(ChatConstants.Pizza_Photo_1);
        photoPaths.Add(ChatConstants.TEST_PICTURE_1);
        photoPaths.Add(ChatConstants.TEST_PICTURE_2);
        photoPaths.Add(ChatConstants.TEST_PICTURE_3);
        // Random.Range with int bounds excludes the upper bound, giving an index from 0 to 3 over
        // the four paths.
        int i = Random.Range(0, photoPaths.Count);
        return photoPaths[i];
    }

    /// <summary>
    /// Loads the chosen Sprite from Resources and encodes its texture as JPEG, using the settings'
    /// compression value as the quality. If no Sprite exists at the path, Load returns null and the
    /// texture access throws.
    /// </summary>
    static public byte[] GetRandomPhoto()
    {
        var photoPath = GetRandomPhotoPath();
        Sprite sprite = Resources.Load<Sprite>(photoPath);
        byte[] picData = sprite.texture.EncodeToJPG(ChatManagers.Instance.chatSettingsManager.photoCompressionValue);
        return picData;
    }

    IEnumerator SimulateUserTakingAPhoto(string userId)
    {
        yield return new WaitForSeconds(Random.Range(minPhotoWait, maxPhotoWait));
        var photo = GetRandomPhoto();
        ChatManagers.Instance.geofireManager.WriteNewPhoto(SimulatedMessages.GetRandomMessage(), userId, GenerateRandomGPSNearCurLocation(), photo);
        StartCoroutine(SimulateUserTakingAPhoto(userId));
    }

    /// <summary>
    /// Static, so it can be called without a simulator instance. It posts one comment under
    /// topicMessageId from a random simulated user at a random point near the current GPS reading.
    /// </summary>
    static public void RandomBotWriteComment(string topicMessageId)
    {
        Debug.Log("RandomBotWriteComment actually writing");
        var newGPS = GenerateRandomGPSNearCurLocation();
        var randomUserId = GetARandomUserId();
        var randomMsg = SimulatedMessages.GetRandomMessage();
        ChatManagers.Instance.geofireManager.WriteNewComment(
            topicMessageId,
            randomMsg,
            randomUserId,
            newGPS
        );
    }
    
    /// <summary>
    /// For each of the 249 test users, writes a profile with a generated name and then an initial
    /// shared location, all in one call with no waits.
    /// </summary>
    void CreateTestUsers()
    {
        foreach(var userId in GetTestUserIds())
        {
            ChatManagers.Instance.geofireManager.WriteNewUser(userId, new ChatUserStatic(NameGenerator.GetAlmostRandomName()));
            ChatUserLocationContent chatUserContent = new ChatUserLocationContent(SkinConstants.GetRandomSkin(), ServerValue.Timestamp, true);
            ChatManagers.Instance.geofireManager.SetUserLocation(userId, GenerateRandomGeoLocation(), chatUserContent);
        }
    }
    
    static GPSPoint GenerateRandomGPSNearCurLocation()
    {
        return GPSHelpers.GenerateRandomGeoPoint(ChatManagers.Instance.gpsManager.GetGPS(), simulationRadius);
    }

    GeoLocation GenerateRandomGeoLocation()
    {
        var point = GPSHelpers.GenerateRandomGeoPoint(ChatManagers.Instance.gpsManager.GetGPS(), simulationRadius);
        return new GeoLocation(point.latitude, point.longitude);
    }

    void Trailer1()
    {
        StartCoroutine(Trailer1Animation());
    }

    /// <summary>
    /// Timeline from start: a message at 8s, a photo at 13s, and messages at 18s and 20s. The first
    /// user heads toward the photo spot at 23s and posts again at 26s, when the third and fourth
    /// users head there too.
    /// </summary>
    IEnumerator Trailer1Animation()
    {
        var user1Id = userTitle + 1;
        var user2Id = userTitle + 2;
        var user3Id = userTitle + 3;
        var user4Id = userTitle + 4;

        // chat messages
        var chatmsg1 = $"Has anyone spotted any #FreeFood today on campus?";
        GPSPoint chatMsg1Loc = new GPSPoint(42.27483574211061, -71.80841958154102);

        GPSPoint slLoc = new GPSPoint(42.27461149821513, -71.80715238005738);
        var photomsg2 = $"Yeah there is some #FreeFood in the form of left over pizza in Salisbury 105";

        GPSPoint fountainLoc = new GPSPoint(42.27443599762025, -71.80773991456055);
        GPSPoint fountain2Loc = new GPSPoint(42.274419077055795, -71.80745432400697);

        var chatmsg3 = $"Oh dope, on my way.";
        var chatmsg4 = $"Thanks for sharing!";
        var chatmsg5 = $"I ran out of meal swipes. #Starving -This makes my day.";

        // Start and end are the same point with duration 1, so this only places each user near the
        // point and writes another nearby position about a second later.
        StartCoroutine(Move(user1Id, chatMsg1Loc, chatMsg1Loc, 1));
        StartCoroutine(Move(user2Id, slLoc, slLoc, 1));
        StartCoroutine(Move(user3Id, fountainLoc, fountainLoc, 1));
        StartCoroutine(Move(user4Id, fountain2Loc, fountain2Loc, 1));

        yield return new WaitForSeconds(8);
        WriteChatMessage(user1Id, chatmsg1, chatMsg1Loc);

        yield return new WaitForSeconds(5);
        WritePhoto(user2Id, photomsg2, slLoc, ChatConstants.Pizza_Photo_1);

        yield return new WaitForSeconds(5);
        WriteChatMessage(user3Id, chatmsg3, fountainLoc);

        yield return new WaitForSeconds(2);
        WriteChatMessage(user4Id, chatmsg4, fountain2Loc);

        yield return new WaitForSeconds(3);
        var moveToSLDuration = 10;
        StartCoroutine(Move(user1Id, chatMsg1Loc, slLoc, moveToSLDuration));

        yield return new WaitForSeconds(3);
        WriteChatMessage(user1Id, chatmsg5, chatMsg1Loc);

        StartCoroutine(Move(user3Id, fountainLoc, slLoc, moveToSLDuration));
        StartCoroutine(Move(user4Id, fountain2Loc, slLoc, moveToSLDuration));
    }

    public void Trailer2()
    {
        StartCoroutine(Trailer2Timed());
    }

    /// <summary>
    /// Six users are placed at fixed points and then post in sequence at 8, 13, 18, 25, 30 and 33
    /// seconds; the fourth user posts before the third.
    /// </summary>
    IEnumerator Trailer2Timed()
    {
        // locations
        var danielsHall = new GPSPoint(42.27325748874524, -71.81010890636711);
        var fullerApartments = new GPSPoint(42.272739704663935, -71.80985430848693);
        var gordanLibrary = new GPSPoint(42.27425441168502, -71.80639582566213);
        var recCenter = new GPSPoint(42.27402712118222, -71.81071213863144);
        var daka = new GPSPoint(42.273410816145865, -71.81068611343781);
        var trowbridge1 = new GPSPoint(42.27291019396861, -71.81004983645412);
        var instituteRd = new GPSPoint(42.27293241598066, -71.80954266586381);

        var user1Id = userTitle + 1;
        var user2Id = userTitle + 2;
        var user3Id = userTitle + 3;
        var user4Id = userTitle + 4;
        var user5Id = userTitle + 5;
        var user6Id = userTitle + 6;

        var chatmsg1 = $"Where's most lit #party tonight?";
        var chatmsg2 = $"4th floor #Daniels is where it's at :P";
        var chatmsg3 = $"Nah, lit #party happening rn at here";
        var chatmsg4 = $"Is it a #list only?";
        var chatmsg5 = $"Nope, just gotta show student ID";
        var chatmsg6 = $"Yep";

        StartCoroutine(Move(user1Id, recCenter, recCenter, 1));
        StartCoroutine(Move(user2Id, danielsHall, danielsHall, 1));
        StartCoroutine(Move(user3Id, daka, daka, 1));
        StartCoroutine(Move(user4Id, fullerApartments, fullerApartments, 1));
        StartCoroutine(Move(user5Id, trowbridge1, trowbridge1, 1));
        StartCoroutine(Move(user6Id, instituteRd, instituteRd, 1));

        yield return new WaitForSeconds(8);
        WriteChatMessage(user1Id, chatmsg1, recCenter);

        yield return new WaitForSeconds(5);
        WriteChatMessage(user2Id, chatmsg2, danielsHall);

        yield return new WaitForSeconds(5);
        WriteChatMessage(user4Id, chatmsg3, fullerApartments);

        yield return new WaitForSeconds(7);
        WriteChatMessage(user3Id, chatmsg4, daka);

        yield return new WaitForSeconds(5);
        WriteChatMessage(user5Id, chatmsg5, trowbridge1);

        yield return new WaitForSeconds(3);
        WriteChatMessage(user6Id, chatmsg6, instituteRd);
        yield return new WaitForSeconds(3);

        
    }

    /// <summary>
    /// Moves a user with two writes only: a jittered start position, then after duration seconds a
    /// jittered end position, with no points in between. It then waits duration again before
    /// ending, so duration 10 gives the jump at 10s and the end at 20s.
    /// </summary>
    IEnumerator Move(string userId, GPSPoint start, GPSPoint end, float duration)
    {
        // add some randomness
        start = GPSHelpers.GenerateRandomGeoPoint(start, 3);
        // Each end gets its own jitter of radius 3 from the same helper, so users sent to one
        // shared point do not land exactly on top of each other.
        end = GPSHelpers.GenerateRandomGeoPoint(end, 3);

        GeoLocation startLocation = new GeoLocation(start.latitude, start.longitude);
        ChatUserLocationContent startChatUserContent = new ChatUserLocationContent(SkinConstants.GetRandomSkin(), ServerValue.Timestamp, true);
        ChatManagers.Instance.geofireManager.UpdateUserLocation(userId, startLocation, startChatUserContent);
        
        yield return new WaitForSeconds(duration);
        Debug.Log("Moving " + userId);

        GeoLocation endLocation = new GeoLocation(end.latitude, end.longitude);
        ChatUserLocationContent endChatUserContent = new ChatUserLocationContent(SkinConstants.GetRandomSkin(), ServerValue.Timestamp, true);
        ChatManagers.Instance.geofireManager.UpdateUserLocation(userId, endLocation, endChatUserContent);

        yield return new WaitForSeconds(duration);
    }

    /// <summary>
    /// Posts at the exact given point, without the jitter that Move adds.
    /// </summary>
    void WriteChatMessage(string userId, string message, GPSPoint location)
    {
        Debug.Log("WriteChatMessage " + userId);
        ChatManagers.Instance.geofireManager.WriteNewMessage(message, userId, location);
    }

    /// <summary>
    /// Same load-and-encode step as GetRandomPhoto, but for a given path; a path with no Sprite
    /// resource makes the texture access throw.
    /// </summary>
    public static byte[] GetPhoto(string photoPath)
    {
        Sprite sprite = Resources.Load<Sprite>(photoPath);
        byte[] picData = sprite.texture.EncodeToJPG(ChatManagers.Instance.chatSettingsManager.photoCompressionValue);
        return picData;
    }

    void WritePhoto(string userId, string message, GPSPoint location, string photoPath)
    {
        Debug.Log("WritePhoto " + userId);
        var photo = GetPhoto(photoPath);
        ChatManagers.Instance.geofireManager.WriteNewPhoto(message, userId, location, photo);
    }
}
}
