/*
 * Tests the login manager and the content manager directly, outside any scene. The first test
 * saves a user list through one container and reads it back through a second, separately built
 * one, so only what was persisted can carry over. The second test looks tasks up by id across the
 * different set types, and by category and level. Each test calls TestEnv.Fresh before resolving
 * anything.
 */
using System.Linq;
using Template.Bullying;
using Template.Helpers;
using UnityEngine;
using Xunit;
using Zenject;

namespace Template.Tests
{
    /// <summary>The rules of the game's own classes that the jobs rest on, with the game's settings asset and data.</summary>
    public class GameRulesTests
    {
        /// <summary>
        /// Builds a new Zenject container for each call. The settings asset from Resources is
        /// injected with this container before its InstallBindings runs, so its bindings land here.
        /// The managers are bound AsSingle, so resolves share one instance within a container but
        /// not across two calls.
        /// </summary>
        static DiContainer Container()
        {
            var container = new DiContainer();
            var asset = Resources.Load<GameSettingsInstaller>("GameSettingsInstaller");
            container.Inject(asset);
            asset.InstallBindings();
            container.Bind<DataManager>().AsSingle();
            container.Bind<Localization>().AsSingle();
            container.Bind<SaveUtility>().AsSingle();
            container.Bind<LoginManager>().AsSingle();
            container.Bind<ContentManager>().AsSingle();
            return container;
        }

        [Fact]
        public void UserList_IsKeptAcrossLoads()
        {
            TestEnv.Fresh();
            var first = Container().Resolve<LoginManager>();
            first.Init(null, "Player");
            first.LoadUserList();
            // After a fresh environment, the loaded list holds only the default name given to
            // Init.
            Assert.Equal(new[] { "Player" }, first.ReturnUserNames());
            first.AddUserInList("Anna");
            first.AddUserInList("Ben");
            first.SetActiveUser("Anna", 1);
            first.SaveCurrentUserList();
            // Anna sits at index 1, so removing index 0 must shift her to index 0. The second load
            // shows this happened, so the removal itself was persisted.
            Assert.True(first.RemoveUser(0));

            var second = Container().Resolve<LoginManager>();
            second.Init(null, "Player");
            second.LoadUserList();
            Assert.Equal(new[] { "Anna", "Ben" }, second.ReturnUserNames());
            Assert.Equal("Anna", second.ReturnActiveUserName());
            Assert.Equal(0, second.ReturnActiveUserIndex());
            // An index past the end of the list is refused with false, not an exception.
            Assert.False(second.RemoveUser(5));
        }

        [Fact]
        public void Content_TasksFoundByIdAcrossSetTypesAndByCategoryAndLevel()
        {
            TestEnv.Fresh();
            var content = Container().Resolve<ContentManager>();
            Assert.IsType<TrueFalseSet>(content.ReturnTaskByTaskId(1));
            Assert.IsType<MultipleChoiceSet>(content.ReturnTaskByTaskId(2));
            Assert.IsType<DecisionTreeSet>(content.ReturnTaskByTaskId(3));
            Assert.IsType<MemorySet>(content.ReturnTaskByTaskId(4));
            Assert.IsType<DragSet>(content.ReturnTaskByTaskId(5));
            Assert.Null(content.ReturnTaskByTaskId(999));
            // Category 2, level 1 yields tasks 4, 5 and 6. The ids are sorted before comparing
            // because the returned order is not fixed by this test.
            Assert.Equal(new[] { 4, 5, 6 }, content.GetTasks(2, 1).Select(t => t.taskId).OrderBy(id => id));
            // A category and level pair with no tasks gives null, not an empty list.
            Assert.Null(content.GetTasks(2, 2));
        }
    }
}
