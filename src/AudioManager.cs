#region File Description
//-----------------------------------------------------------------------------
// AudioManager.cs 
// 
// This class handles all connection to audio files and also keeps track of which
// audio should be playing at any particular moment.
//
// Uses an Xact engine and wave banks.
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
#endregion

namespace Equitunes
{
    /// <summary>
    /// Loads the XACT engine and its wave and sound banks, then serves three jobs: menu music cues
    /// started and stopped by name, global volume variables, and the per-frame handleSounds call
    /// that fires each level's cues on exact frame ticks.
    /// </summary>
    public class AudioManager
    {

        /// <summary>
        /// Every bank below is bound to this engine, so it is built first in the constructor and
        /// must keep receiving updateAudioEngine calls for any cue to advance.
        /// </summary>
        public AudioEngine audioEngine;
        public SoundBank fxSoundBank, musicSoundBank;
        public WaveBank levelWaveBank, fxWaveBank, musicWaveBank;
       
        /// <summary>
        /// Indexed directly by level in handleSounds, so only levels 0 to 9 are valid; any other
        /// level throws an index exception before the switch is reached.
        /// </summary>
        public SoundBank[] levelSoundBank = new SoundBank[10];

        /// <summary>
        /// Each cue is kept so the play methods can tell whether the last instance is still running
        /// and the stop methods have something to stop; fire-and-forget effects are not kept.
        /// </summary>
        private Cue titleMusicCue, gameSelectMusicCue, hiScoreMusicCue;


        public AudioManager()
        {
            // The engine must exist before any bank, because every WaveBank and SoundBank
            // constructor takes it.
            audioEngine = new AudioEngine("Content/Audio/conSequence.xgs");
            
            for (int i = 0; i < 10; i++)
            {
                // Builds one sound bank per level by number; for example, i = 3 loads
                // "Content/Audio/level3.xsb".
                levelSoundBank[i] = new SoundBank(audioEngine, "Content/Audio/level"+i +".xsb");
            }

            // A single wave bank holds the sample data that all ten level sound banks refer to.
            levelWaveBank = new WaveBank(audioEngine, "Content/Audio/levels.xwb");

           
            fxWaveBank = new WaveBank(audioEngine, "Content/Audio/fx.xwb");
            fxSoundBank = new SoundBank(audioEngine, "Content/Audio/fx.xsb");


            musicWaveBank = new WaveBank(audioEngine, "Content/Audio/music.xwb");
            musicSoundBank = new SoundBank(audioEngine, "Content/Audio/music.xsb");

        }

        public void playTitleMusic()
        {
            // Safe to call every frame: a new cue is fetched only when none exists yet or the
            // previous one has fully stopped, so running music is never restarted. GetCue returns
            // a fresh instance, since the stopped one is not reused.
            if (titleMusicCue == null || titleMusicCue.IsStopped)
            {
                titleMusicCue = musicSoundBank.GetCue("title");
                titleMusicCue.Play();
            }
        }

        public void playGameSelectMusic()
        {
            // Same guard as playTitleMusic: starts the "choose" cue only when no earlier instance
            // is still running.
            if (gameSelectMusicCue == null || gameSelectMusicCue.IsStopped)
            {
                gameSelectMusicCue = musicSoundBank.GetCue("choose");
                gameSelectMusicCue.Play();
            }

        }

        public void playHiScoreMusic()
        {
            // Same guard as playTitleMusic, for the "hiscore" cue.
            if (hiScoreMusicCue == null || hiScoreMusicCue.IsStopped)
            {
                hiScoreMusicCue = musicSoundBank.GetCue("hiscore");
                hiScoreMusicCue.Play();
            }

        }

        

        public void stopTitleMusic()
        {
            // AsAuthored lets the cue end by its authored release rather than cutting off. Until
            // that release finishes, the cue is not yet stopped, so a play call in that window
            // does not start a new instance. The field keeps the old cue after stopping.
            if (titleMusicCue != null)
                titleMusicCue.Stop(AudioStopOptions.AsAuthored);
        }

        public void stopGameSelectMusic()
        {
            if (gameSelectMusicCue != null)
                gameSelectMusicCue.Stop(AudioStopOptions.AsAuthored);

        }

        public void stopHiScoreMusic()
        {
            // Unlike the other stop methods, this one issues the stop only while the cue reports
            // it is playing.
            if (hiScoreMusicCue != null && hiScoreMusicCue.IsPlaying)
                hiScoreMusicCue.Stop(AudioStopOptions.AsAuthored);

        }

        
        public void setGlobalFXVolume(float value)
        {
            // The name must match a global variable authored in the engine's .xgs project; the
            // meaning and range of value are set there.
            audioEngine.SetGlobalVariable("fxVolume", value);
        }

        public void setGlobalMusicVolume(float value)
        {
            // Same as setGlobalFXVolume, for the "musicVolume" variable.
            audioEngine.SetGlobalVariable("musicVolume", value);
        }


        /// <summary>
        /// PlayCue starts the named cue without returning it, so an effect started here cannot be
        /// stopped or checked later.
        /// </summary>
        public void playFX(string cueName)
        {
            fxSoundBank.PlayCue(cueName);

        }

        /// <summary>
        /// Must be called regularly, normally once per game frame, so the engine advances playing
        /// cues and carries out stops and variable changes.
        /// </summary>
        public void updateAudioEngine() { audioEngine.Update(); }

       

        /// <summary>
        /// Called once per frame value for the cell being played. Cues fire only when
        /// cellFrameCounter exactly equals a tick (0, a fraction of frames, or a multiple of
        /// shortFrames), so a skipped counter value means skipped cues. barAmount picks cue
        /// variants 1 to 4, with 0 meaning a bare cell. loops gates extra layers that mostly drop
        /// out as it grows. owner is consulted only in level 0.
        /// </summary>
        public void handleSounds(int level, int cellFrameCounter, int currentCellIndex, int barAmount, int loops, int frames, int owner)
        {
            // The cell index is split into column and row with CellGrid.GRID_COLUMNS; for
            // instance, if that were 6, index 13 would give col 1, row 2. Most patterns below test
            // col values 0 to 5.
            int col = currentCellIndex % CellGrid.GRID_COLUMNS;
            int row = currentCellIndex / CellGrid.GRID_COLUMNS;

            //frames / 4 = a 16th note
            //frames / 8 = a 32nd note
            int shortFrames = frames / 8;

            

            //the sequence of events, sorted by level
            //----------------------------------------

            SoundBank levelBank = levelSoundBank[level];


            // Each level is a separate case made of independent if blocks, not an else chain, so
            // several cues can start on the same tick. Integer division makes shortFrames * 4
            // equal frames / 2 only when frames is a multiple of 8: frames 32 gives shortFrames 4
            // and tick 16, but frames 30 gives shortFrames 3 and tick 12, not 15. If frames is
            // below 8, shortFrames is 0 and every shortFrames tick falls on frame 0.
            switch (level)
            {
                case 0:


                    // At the start of a cell with a bar value, owners 0 and 2 always hear bass0s.
                    // Other owners get a cue chosen by barAmount 1 to 4, and any other value plays
                    // nothing.
                    if (cellFrameCounter == 0 && barAmount != 0)
                    {
                        if (owner == 0 || owner == 2)
                            levelBank.PlayCue("bass0s");
                        else
                        {
                            switch (barAmount)
                            {
                                case 1:
                                    levelBank.PlayCue("snare0");
                                    break;
                                case 2:
                                    levelBank.PlayCue("jdcombo");
                                    break;
                                case 3:
                                    levelBank.PlayCue("bass02");
                                    break;
                                case 4:
                                    levelBank.PlayCue("ch0");
                                    break;

                            }
                        }
                    }


                    // Played on the shortFrames * 4 tick of every cell, whatever the column, loop
                    // or bar value.
                    if (cellFrameCounter == shortFrames * 4)
                    {
                        levelBank.PlayCue("jdhc2");
                    }


                    // First loop only: odd columns add an extra jdhc2 a quarter of the way in, as
                    // counted in shortFrames.
                    if (loops == 0 && cellFrameCounter == shortFrames * 2)
                    {
                        if (col == 1 || col == 3 || col == 5)
                            levelBank.PlayCue("jdhc2");
                    }
                    // First loop only: even columns add bass2 on the same tick as the jdhc2 above,
                    // so both sound together.
                    if (loops == 0 && cellFrameCounter == shortFrames * 4)
                    {
                        if (col == 0 || col == 2 || col == 4)
                            levelBank.PlayCue("bass2");

                    }

                    // A second bar-driven hit midway through the cell, with the cue order rotated
                    // against the start-of-cell choice; bar 1 gives jdcombo here but snare0 at the
                    // start (for owners other than 0 and 2).
                    if (cellFrameCounter == shortFrames * 4)
                    {
                        switch (barAmount)
                        {
                            case 1:
                                levelBank.PlayCue("jdcombo");
                                break;
                            case 2:
                                levelBank.PlayCue("ch0");
                                break;
                            case 3:
                                levelBank.PlayCue("snare0");
                                break;
                            case 4:
                                levelBank.PlayCue("bass02");
                                break;
                        }
                    }


                    



                    // With no bar value, a bass line is built by column: col 0 plays bass0, cols
                    // 2, 3 and 4 play bass0s, and col 3 repeats bass0s midway. Cols 1 and 5 stay
                    // silent here.
                    if (cellFrameCounter == 0 && col == 0 && barAmount == 0)
                        levelBank.PlayCue("bass0");

                    if (cellFrameCounter == 0 && col == 2 && barAmount == 0)
                        levelBank.PlayCue("bass0s");

                    if (cellFrameCounter == 0 && col == 4 && barAmount == 0)
                        levelBank.PlayCue("bass0s");

                    if (cellFrameCounter == 0 && col == 3 && barAmount == 0)
                        levelBank.PlayCue("bass0s");

                    if (cellFrameCounter == shortFrames * 4 && col == 3 && barAmount == 0)
                        levelBank.PlayCue("bass0s");




                    break;
                case 1:
                    // Level 1: rim falls three quarters into the cell (shortFrames * 6) on cols 1,
                    // 3 and 4, in loops 0 and 1 only.
                    if (cellFrameCounter == shortFrames * 6 && loops < 2)
                    {
                        if (col == 1 || col == 3 || col == 4)
                            levelBank.PlayCue("rim");
                    }

                    // The loops clause sits inside the OR, so in loops 0 and 1 skybd plays on
                    // every column. From loop 2 it plays only on even columns; col 3 plays at
                    // loops 1 but not at loops 2.
                    if (cellFrameCounter == 0 && (col == 0 || col == 2 || col == 4 || loops < 2))
                        levelBank.PlayCue("skybd");

                    // The snare backbeat on odd columns exists only in the first loop.
                    if (cellFrameCounter == 0 && loops == 0)
                        if (col == 1 || col == 3 || col == 5)
                            levelBank.PlayCue("snare01");


                    if (cellFrameCounter == 0)
                        if (col == 0 || col == 3)
                            levelBank.PlayCue("flute1");

                    // Bar values 1 and 2 choose the low organ; any other non-zero value, including
                    // values above 4, chooses the high one.
                    if (barAmount != 0 && cellFrameCounter == 0)
                    {
                        if (barAmount < 3)
                            levelBank.PlayCue("gospelOrganLo");
                        else
                            levelBank.PlayCue("gospelOrganHi");
                    }



                    break;
                case 2:
                    // Level 2: ach marks odd columns on every loop, while bd and asnareclap below
                    // drop out as loops grows.
                    if (cellFrameCounter == 0)
                        if (col == 1 || col == 3 || col == 5)
                            levelBank.PlayCue("ach");

                    if (loops < 2 && cellFrameCounter == 0)
                        if (col == 0 || col == 2 || col == 4)
                            levelBank.PlayCue("bd");

                    if (loops == 0 && cellFrameCounter == 0)
                        if (col == 1 || col == 3 || col == 5)
                            levelBank.PlayCue("asnareclap");

                    // A bare cell plays the plain bass at its start. A cell with a bar value
                    // instead plays a numbered bass variant later, on the shortFrames * 5 tick,
                    // and values outside 1 to 4 play no bass at all.
                    if (barAmount == 0)
                    {
                        if (cellFrameCounter == 0)
                        {
                            levelBank.PlayCue("electricBass");
                        }
                    }
                    else
                    {
                        if (cellFrameCounter == shortFrames * 5)
                        {
                            switch (barAmount)
                            {
                                case 1:
                                    levelBank.PlayCue("electricBass1");
                                    break;
                                case 2:
                                    levelBank.PlayCue("electricBass2");
                                    break;
                                case 3:
                                    levelBank.PlayCue("electricBass3");
                                    break;

                                case 4:
                                    levelBank.PlayCue("electricBass4");
                                    break;
                            }
                        }
                    }

                    break;
                case 3:

                    // Level 3 uses frames / 2 directly, so this tick is the exact half even when
                    // frames is not a multiple of 8. barAmount picks the cue, and an empty name
                    // means no match.
                    if (cellFrameCounter == frames / 2)
                    {
                        string hihat = "";

                        switch (barAmount)
                        {
                            case 1:
                                hihat = "hihat02";
                                break;
                            case 2:
                                hihat = "snare";
                                break;
                            case 3:
                                hihat = "hihat03";
                                break;
                            case 4:
                                hihat = "kick01";
                                break;
                        }
                        // Skips the call when barAmount was 0 or above 4, so PlayCue never gets
                        // the empty name.
                        if (hihat != "")
                            levelBank.PlayCue(hihat);
                    }


                    if (cellFrameCounter == 0)
                    {
                        string hc = "";
                        // The default branch means every barAmount, 0 included, yields a cue; a
                        // bare cell plays "hc" at its start.
                        switch (barAmount)
                        {
                            case 1:
                                hc = "snare";
                                break;
                            case 2:
                                hc = "kick01";
                                break;
                            case 3:
                                hc = "hihat02";
                                break;
                            case 4:
                                hc = "snare";
                                break;
                            default:
                                hc = "hc";
                                break;
                        }
                        if (hc != "")
                            levelBank.PlayCue(hc);

                    }

                    bool jzRow = false;

                    // Loop 0 plays jazzBass midway through every cell. Loop 1 plays it at both the
                    // start and the middle, but only for odd cell indices. Later loops play only
                    // the midway hit on odd indices. Parity comes from currentCellIndex, not col,
                    // so index 7 qualifies whatever its column.
                    switch (loops)
                    {
                        case 0:
                            jzRow = (cellFrameCounter == (frames / 2));
                            break;
                        case 1:
                            jzRow = ((cellFrameCounter == (frames / 2) || cellFrameCounter == 0) && currentCellIndex % 2 == 1);
                            break;
                        default:
                            jzRow = ((cellFrameCounter == (frames / 2) && currentCellIndex % 2 == 1));
                            break;

                    }

                    if (jzRow)
                        levelBank.PlayCue("jazzBass");

                    break;
                case 4:
                    // Level 4: even columns get bdGroup and cols 1 and 3 get hitGroup on every
                    // loop, so col 5 is left for the late clap below.
                    if (cellFrameCounter == 0)
                        if (col == 0 || col == 2 || col == 4)
                            levelBank.PlayCue("bdGroup");

                    if (cellFrameCounter == 0)
                        if (col == 1 || col == 3)
                            levelBank.PlayCue("hitGroup");

                    if (cellFrameCounter == shortFrames * 5 && col == 5)
                        levelBank.PlayCue("clapGroup");


                    // The d1_ch2 layer on even columns lasts two loops. The d1_ch5 and d1_combo
                    // layers below last only the first loop.
                    if (loops < 2 && cellFrameCounter == shortFrames * 4)
                        if (col == 0 || col == 2 || col == 4)
                            levelBank.PlayCue("d1_ch2");

                    if (loops == 0 && cellFrameCounter == shortFrames * 4)
                        if (col == 1 || col == 3 || col == 5)
                            levelBank.PlayCue("d1_ch5");

                    if (loops == 0 && cellFrameCounter == 0)
                        if (col == 0 || col == 2 || col == 4)
                            levelBank.PlayCue("d1_combo");


                    // The synth variant follows the bar value and falls on the same shortFrames *
                    // 4 tick as the d1 layers.
                    if (cellFrameCounter == shortFrames * 4)
                    {
                        switch (barAmount)
                        {
                            case 1:
                                levelBank.PlayCue("synth1");
                                break;
                            case 2:
                                levelBank.PlayCue("synth2");
                                break;
                            case 3:
                                levelBank.PlayCue("synth3");
                                break;

                            case 4:
                                levelBank.PlayCue("synth4");
                                break;
                        }
                    }




                    break;
                case 5:
                    // && binds tighter than ||, so this passes at every cell start, or at the
                    // half-cell tick only in loop 0. The column test then allows cols 0 and 2
                    // always, and col 4 only in loop 0.
                    if ((cellFrameCounter == 0) ||  (cellFrameCounter == frames / 2) && loops == 0)
                        if (col == 0 || col == 2 || (col == 4 && loops < 1))
                            levelBank.PlayCue("harp");

                    // Unlike most bar switches, case 0 is handled here, so bare cells on these
                    // columns still play the plain piano.
                    if (cellFrameCounter == 0 && (col == 1 || col == 3 || (loops == 0 && col == 5)))
                    {
                        switch (barAmount)
                        {
                            case 0:
                                levelBank.PlayCue("electricPiano");
                                break;
                            case 1:
                                levelBank.PlayCue("electricPiano1");
                                break;
                            case 2:
                                levelBank.PlayCue("electricPiano2");
                                break;

                            case 3:
                                levelBank.PlayCue("electricPiano3");
                                break;

                            case 4:
                                levelBank.PlayCue("electricPiano4");
                                break;
                        }
                    }

                    // Adds harp on cols 3 and 5 for two loops; these columns never meet the harp
                    // condition above, so the two blocks do not double up.
                    if (loops < 2 && cellFrameCounter == 0)
                        if (col == 5 || col == 3)
                            levelBank.PlayCue("harp");
                    

                    break;
                case 6:

                    // Level 6: d2perc lands midway through odd columns for the first two loops.
                    if (cellFrameCounter == frames/2 && loops < 2)
                        if (col == 1 || col == 3 || col == 5)
                            levelBank.PlayCue("d2perc");

                    // First loop only, the guitar variant also sounds midway on cols 1, 2, 4 and
                    // 5. Together with the start-of-cell switch below, these cells play a guitar
                    // cue twice.
                    if (cellFrameCounter == frames / 2 && loops == 0 && col != 0 && col != 3)
                    {
                        switch (barAmount)
                        {
                            case 1:
                                levelBank.PlayCue("guitar1");
                                break;
                            case 2:
                                levelBank.PlayCue("guitar2");
                                break;
                            case 3:
                                levelBank.PlayCue("guitar3");
                                break;

                            case 4:
                                levelBank.PlayCue("guitar4");
                                break;
                        }
                    }
                        

                    if (cellFrameCounter == 0)
                    {
                        // loops < 1 opens d2fx to every column in the first loop; afterwards only
                        // cols 0, 2 and 4 play it. The guitar switch that follows runs on every
                        // cell start regardless of column.
                        if (col == 2 || col == 4 || col == 0 || loops < 1)
                            levelBank.PlayCue("d2fx");
                        switch (barAmount)
                        {
                            case 1:
                                levelBank.PlayCue("guitar1");
                                break;
                            case 2:
                                levelBank.PlayCue("guitar2");
                                break;
                            case 3:
                                levelBank.PlayCue("guitar3");
                                break;

                            case 4:
                                levelBank.PlayCue("guitar4");
                                break;
                        }
                    }

                    break;
                case 7:
                    // Level 7: the mp variant follows the bar value at each cell start; a bare
                    // cell adds nothing here.
                    if (cellFrameCounter == 0)
                    {
                        switch (barAmount)
                        {
                            case 1:
                                levelBank.PlayCue("mp1");
                                break;
                            case 2:
                                levelBank.PlayCue("mp2");
                                break;
                            case 3:
                                levelBank.PlayCue("mp3");
                                break;

                            case 4:
                                levelBank.PlayCue("mp4");
                                break;
                        }
                    }

                    // Together with the next block, d1_ch2 covers cols 1 to 5 in loop 0, only odd
                    // columns in loop 1, and no column after that.
                    if (loops < 2 && cellFrameCounter == 0)
                        if (col == 1 || col == 3 || col == 5)
                            levelBank.PlayCue("d1_ch2");

                    if (loops == 0 && cellFrameCounter == 0)
                        if (col == 4 || col == 2)
                            levelBank.PlayCue("d1_ch2");

                    // col 0 gets organ on every loop; cols 2, 3 and 5 join only in loop 0.
                    if (cellFrameCounter == 0 && col == 0)
                        levelBank.PlayCue("organ");

                    if (cellFrameCounter == 0 && (col == 3 || col == 2 || col == 5) && loops == 0)
                        levelBank.PlayCue("organ");


                    break;
                case 8:
                    

                    // Level 8 picks a trumpet phrase per loop. Loops 3 and above match no case, so
                    // no trumpet plays then.
                    switch (loops)
                    {
                        case 2:
                            if (cellFrameCounter == 0 && col == 0)
                                levelBank.PlayCue("trumpetLong");
                            if (cellFrameCounter == 0 && col == 4)
                                levelBank.PlayCue("trumpet");
                            break;
                        case 0:
                            if (cellFrameCounter == 0 && col == 0)
                                levelBank.PlayCue("trumpet");
                            if (cellFrameCounter == 0 && (col == 2 || col == 4))
                                if(loops == 0)
                                    levelBank.PlayCue("trumpet");
                            break;
                        case 1:
                            if (cellFrameCounter == 0 && col == 0)
                                levelBank.PlayCue("trumpetLong");
                            if (cellFrameCounter == 0 && (col == 2 || col == 4))
                                levelBank.PlayCue("trumpet");
                            break;
                    }

                    // skych2 on odd columns for two loops. A cell with bar value 1 plays it again
                    // from the switch below on the same tick.
                    if (loops < 2 && cellFrameCounter == 0)
                        if (col == 1 || col == 3 || col == 5)
                            levelBank.PlayCue("skych2");


                    // The bar cue plays at every cell start, and in loop 0 it also repeats three
                    // quarters in (shortFrames * 6).
                    if (cellFrameCounter == 0 || (cellFrameCounter == shortFrames * 6 && loops == 0))
                    {
                        switch (barAmount)
                        {
                            case 1:
                                levelBank.PlayCue("skych2");
                                break;
                            case 2:
                                levelBank.PlayCue("skyPerc");
                                break;
                            case 3:
                                levelBank.PlayCue("skyRim");
                                break;

                            case 4:
                                levelBank.PlayCue("skybd");
                                break;
                        }
                    }

                   
                    
                    break;
                case 9:
                    // Level 9: the piano variant follows the bar value at each cell start; bare
                    // cells add no piano.
                    if (cellFrameCounter == 0)
                    {
                        switch (barAmount)
                        {
                            case 1:
                                levelBank.PlayCue("piano1");
                                break;
                            case 2:
                                levelBank.PlayCue("piano2");
                                break;
                            case 3:
                                levelBank.PlayCue("piano3");
                                break;

                            case 4:
                                levelBank.PlayCue("piano4");
                                break;
                        }
                    }

                    // At col 0 the voice and a jdcombo start together on every loop; col 3 adds
                    // its own jdcombo only in loop 0.
                    if (cellFrameCounter == 0 && col == 0)
                        levelBank.PlayCue("voice");

                    if (cellFrameCounter == 0 && loops == 0 && col == 3)
                        levelBank.PlayCue("jdcombo");

                    if (cellFrameCounter == 0 && col == 0)
                        levelBank.PlayCue("jdcombo");

                    // "skyrim" is looked up in the level 9 bank, separately from the "skyRim" cue
                    // that level 8 plays from its own bank.
                    if (loops < 2 && cellFrameCounter == 0)
                        if (col == 0 || col == 2 || col == 4)
                            levelBank.PlayCue("skyrim");



                    break;


            }



        }
    }
}
